// Part of the Excel stand-in. The add-in's and the RTD server's interop interfaces are embedded
// interop types, which the compiler hides from every other assembly. So that the stand-in's classes
// can be handed to them, this builds at run time a subclass of a stand-in class that implements the
// interface of the same name (or that name with an I before it) by calling the stand-in's public
// member of the same name and parameter count.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

namespace Excel
{
    public static class ComTypes
    {
        private static readonly Type[] interfaces = typeof(ExcelAddIn1.ThisAddIn).Assembly.GetTypes()
            .Concat(typeof(RalriLia.RtdFunctions).Assembly.GetTypes()).Where(t => t.IsInterface).ToArray();
        private static readonly ModuleBuilder module = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("ComTypes"), AssemblyBuilderAccess.Run).DefineDynamicModule("ComTypes");
        private static readonly Dictionary<Type, Type> built = new Dictionary<Type, Type>();

        /// <summary>A new T, whose class also implements T's interop interface.</summary>
        public static T New<T>(params object[] args)
        {
            Type type;
            lock (built)
                if (!built.TryGetValue(typeof(T), out type))
                    built[typeof(T)] = type = Build(typeof(T));
            return (T)Activator.CreateInstance(type, args);
        }

        private static Type Build(Type standIn)
        {
            Type face = interfaces.Single(i => i.Name == standIn.Name || i.Name == "I" + standIn.Name);
            TypeBuilder type = module.DefineType(standIn.FullName + "Com", TypeAttributes.Public, standIn, new[] { face });
            foreach (ConstructorInfo constructor in standIn.GetConstructors())
            {
                Type[] parameters = constructor.GetParameters().Select(p => p.ParameterType).ToArray();
                ILGenerator il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, parameters).GetILGenerator();
                for (int i = 0; i <= parameters.Length; i++)
                    il.Emit(OpCodes.Ldarg, i);
                il.Emit(OpCodes.Call, constructor);
                il.Emit(OpCodes.Ret);
            }
            foreach (MethodInfo method in face.GetMethods())
            {
                Type[] parameters = method.GetParameters().Select(p => p.ParameterType).ToArray();
                MethodInfo target = standIn.GetMethods().Single(m => m.Name == method.Name && m.GetParameters().Length == parameters.Length);
                MethodBuilder implementation = type.DefineMethod(face.Name + "." + method.Name,
                    MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.HideBySig | MethodAttributes.NewSlot,
                    method.ReturnType, parameters);
                ILGenerator il = implementation.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                for (int i = 0; i < parameters.Length; i++)
                {
                    il.Emit(OpCodes.Ldarg, i + 1);
                    Convert(il, parameters[i], target.GetParameters()[i].ParameterType);
                }
                il.Emit(OpCodes.Callvirt, target);
                if (method.ReturnType != typeof(void))
                    Convert(il, target.ReturnType, method.ReturnType);
                else if (target.ReturnType != typeof(void))
                    il.Emit(OpCodes.Pop);
                il.Emit(OpCodes.Ret);
                type.DefineMethodOverride(implementation, method);
            }
            return type.CreateType();
        }

        private static void Convert(ILGenerator il, Type from, Type to)
        {
            if (from.IsValueType && !to.IsValueType)
                il.Emit(OpCodes.Box, from);
            else if (!from.IsValueType && to.IsValueType)
                il.Emit(OpCodes.Unbox_Any, to);
            else if (!to.IsAssignableFrom(from))
                il.Emit(OpCodes.Castclass, to);
        }
    }
}
