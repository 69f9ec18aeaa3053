// Stand-in for the Infragistics WPF editors (not the vendor's code): each editor hosts one of WPF's
// own controls and exposes its content as a Value that binds two-way.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Infragistics.Windows.Editors
{
    public abstract class ValueEditor : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(object), typeof(ValueEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        protected ValueEditor(Control editor, DependencyProperty editorProperty, IValueConverter converter = null)
        {
            Editor = editor;
            Content = editor;
            editor.SetBinding(editorProperty, new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Converter = converter
            });
        }

        protected Control Editor { get; private set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Focus given to the editor goes on to the control it hosts.
            if (e.OriginalSource == this)
                Editor.Focus();
        }
    }

    public class XamTextEditor : ValueEditor
    {
        public XamTextEditor() : base(new TextBox(), TextBox.TextProperty) { }
    }

    public class XamDateTimeEditor : ValueEditor
    {
        public XamDateTimeEditor() : base(new DatePicker(), DatePicker.SelectedDateProperty) { }
    }

    /// <summary>
    /// Typed text is converted to the type of the value the editor holds (for example a ushort race
    /// number); text that does not convert leaves the value unchanged.
    /// </summary>
    public class XamNumericEditor : ValueEditor
    {
        public XamNumericEditor() : base(new TextBox(), TextBox.TextProperty, new NumberConverter()) { }

        private class NumberConverter : IValueConverter
        {
            private Type valueType = typeof(decimal);

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                    return "";
                valueType = value.GetType();
                return System.Convert.ToString(value, culture);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                try
                {
                    return System.Convert.ChangeType(value, valueType, culture);
                }
                catch (Exception)
                {
                    return Binding.DoNothing;
                }
            }
        }
    }

    /// <summary>
    /// Value is the DisplayMemberPath value of the chosen item.
    /// </summary>
    public class XamComboEditor : ValueEditor
    {
        public XamComboEditor() : base(new ComboBox(), ComboBox.SelectedValueProperty) { }

        private ComboBox ComboBox { get { return (ComboBox)Editor; } }

        public IEnumerable ItemsSource
        {
            get { return ComboBox.ItemsSource; }
            set { ComboBox.ItemsSource = value; }
        }

        public string DisplayMemberPath
        {
            get { return ComboBox.DisplayMemberPath; }
            set
            {
                ComboBox.DisplayMemberPath = value;
                ComboBox.SelectedValuePath = value;
            }
        }
    }
}
