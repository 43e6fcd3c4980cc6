using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualBasic;

namespace ExcelAddIn1
{
    public partial class Ribbon1
    {
        /// <summary>
        /// Stores the token that the user enters as the workbook property "odd_token", which
        /// frmBulkData requires. Cancel answers an empty string, which stores nothing.
        /// </summary>
        private void btnLogin_Click(object sender, RibbonControlEventArgs e)
        {
            string token = Interaction.InputBox("Please enter your token", "Login");
            if (!string.IsNullOrEmpty(token))
                ExcelPropertiesAccessors.update_or_create_excel_propertie("odd_token", MsoDocProperties.msoPropertyTypeString, token);
        }

        private void btnBulkData_Click(object sender, RibbonControlEventArgs e)
        {
            using (var form = new frmBulkData())
                form.ShowDialog();
        }
    }
}
