/*
 * A Binding that holds the BindingExtension that created it, its target object, and a cached
 * effective value.
 */
using VeldaDor;
using VeldaDor.FileContent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace BlueVIS_GUI
{
    internal class PathEvaluationBinding : Binding
    {
        private BindingExtension _extension;
        private DependencyObject _targetObject;
        private object _effectiveValue;

        internal PathEvaluationBinding(BindingExtension extension, DependencyObject targetObject) : base()
        {
            _extension = extension;
            _targetObject = targetObject;
        }

        internal BindingExtension Extension
        {
            get { return _extension; }
        }

        internal object EffectiveValue
        {
            get { return _effectiveValue; }
        }
            

        /// <summary>
        /// The value is stored before the extension is told, so the extension reads the new
        /// EffectiveValue when notified.
        /// </summary>
        internal void NotifyEffectiveValueChanged(object newValue)
        {
            _effectiveValue = newValue;
            _extension.NotifyEffectiveValueChanged();
        }
    }
}
