/*
 * A message window that shows a title, a line of text, a button caption and a system icon picked
 * from a MessageBoxImage value; clicking the button closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Icon = System.Drawing.Icon;
using SystemIcons = System.Drawing.SystemIcons;

namespace Speedskating.UI
{
    /// <summary>
    /// Interaction logic for CancelMessage.xaml
    /// </summary>
    public partial class CancelMessage : Window
    {
        public CancelMessage(string title, string info, MessageBoxImage image = MessageBoxImage.Hand, string buttonText = "OK")
        {
            InitializeComponent();

            // Only a null title falls back to "Information"; an empty string is kept and gives an
            // empty caption.
            this.Title = (title == null ? "Information" : title);
            this.Info.Text = info;
            this.okButton.Content = buttonText;

            Icon icon;

            // MessageBoxImage members share values (Error and Stop equal Hand, Warning equals
            // Exclamation, Information equals Asterisk), so those land in these cases; None falls
            // to default and shows the information icon.
            switch (image)
            {
                case MessageBoxImage.Hand:
                    icon = SystemIcons.Error;
                    break;

                case MessageBoxImage.Question:
                    icon = SystemIcons.Question;
                    break;
                    
                case MessageBoxImage.Exclamation:
                    icon = SystemIcons.Warning;
                    break;
                    
                case MessageBoxImage.Asterisk:
                default:
                    icon = SystemIcons.Information;
                    break;
            }

            // Converts the GDI icon handle into a WPF BitmapSource; Int32Rect.Empty takes the
            // whole icon rather than a sub-rectangle.
            this.IconImage.Source = Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
