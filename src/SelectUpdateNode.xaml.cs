/*
 * Moves items between the SelectNode and TargetNode list boxes with the Add and Remove buttons,
 * both through MoveSelected, and closes with DialogResult true on OK.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace BC_Set
{
    /// <summary>
    /// 選擇要更新的節點
    /// </summary>
    public partial class SelectUpdateNode : Window
    {
        public SelectUpdateNode()
        {
            InitializeComponent();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            MoveSelected(SelectNode, TargetNode);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            MoveSelected(TargetNode, SelectNode);
        }

        private static void MoveSelected(ListBox Source, ListBox Target)
        {
            // The selection is copied to a list first, because removing an item from Source
            // changes SelectedItems while the loop runs.
            foreach (object item in Source.SelectedItems.Cast<object>().ToList())
            {
                Source.Items.Remove(item);
                Target.Items.Add(item);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
