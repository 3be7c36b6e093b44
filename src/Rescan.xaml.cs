/*
 * A dialog whose OK button closes it with DialogResult true, so ShowDialog returns true.
 */
using System.Windows;

namespace BC_Set
{
    /// <summary>
    /// 掃描節點範圍
    /// </summary>
    public partial class Rescan : Window
    {
        public Rescan()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
