/*
 * Fills an about window's text from Global's product, version and company values.
 */
using System.Windows;

namespace BC_Set
{
    /// <summary>
    /// 關於
    /// </summary>
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            ProductText.Text = Global.m_ProductName;
            // Major 1, minor 2, fix 3 in a beta 4 build gives "Version 1.2.3 Beta 4".
            VersionText.Text = "Version " + Global.m_Ver_Major + "." + Global.m_Ver_Minor + "." + Global.m_Ver_BugFixed
                + (Global.m_Is_Beta_Ver ? " Beta " + Global.m_Ver_Beta : "");
            CompanyText.Text = Global.m_Company;
        }
    }
}
