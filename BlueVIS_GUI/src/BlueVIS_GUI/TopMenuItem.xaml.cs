/*
 * Menu button that shows a label and, when clicked, passes the parameter stored at construction to
 * the callback. An active item gets a black background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BlueVIS_GUI
{
    public partial class TopMenuItem
    {
        private Action<string> _callBack;
        private string _param;

        public TopMenuItem(string label, Action<string> callBack, string param, bool active)
        {
            InitializeComponent();
            _param = param;
            _callBack = callBack;
            this.label.Content = label;
            if (active)
            {
                this.topItemGrid.Background = new SolidColorBrush(Color.FromRgb(0,0,0));
            }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            _callBack(_param);
        }
    }
}
