// Stand-in for the ribbon part of Office's VSTO runtime: only what a designer ribbon calls, plus
// RibbonButton.PerformClick, through which a host raises a button's Click.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Tools.Ribbon
{
    /// <summary>
    /// Items holds only buttons in this stub, while VSTO's RibbonGroup.Items holds any
    /// RibbonControl.
    /// </summary>
    public class RibbonBase
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        public RibbonFactory Factory { get; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public string Name { get; set; }
        public string RibbonType { get; set; }
    }

    public class RibbonFactory
    {
        public RibbonTab CreateRibbonTab() { return new RibbonTab(); }
        public RibbonGroup CreateRibbonGroup() { return new RibbonGroup(); }
        public RibbonButton CreateRibbonButton() { return new RibbonButton(); }
    }

    public class RibbonTab
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public class RibbonGroup
    {
        public IList<RibbonButton> Items { get; } = new List<RibbonButton>();
        public string Label { get; set; }
        public string Name { get; set; }
    }

    public class RibbonButton
    {
        public string Label { get; set; }
        public string Name { get; set; }
        public event RibbonControlEventHandler Click;

        public void PerformClick()
        {
            Click?.Invoke(this, new RibbonControlEventArgs());
        }
    }

    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

    public class RibbonControlEventArgs : EventArgs { }
}
