/*
 * A window built from its markup alone, with no logic of its own.
 */
using System.Windows;

namespace BC_Set
{
    /// <summary>
    /// 等待訊息視窗
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }
    }
}
