/*
 * Holds the creating BindingExtension and the target object alongside a Binding, and caches the
 * latest effective value for the extension to read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace Nortezo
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
        /// The value is saved first, so the extension sees the new value when notified.
        /// </summary>
        internal void NotifyEffectiveValueChanged(object newValue)
        {
            _effectiveValue = newValue;
            _extension.NotifyEffectiveValueChanged();
        }
    }
}
