/*
 * Reflection helpers that work on any two objects by matching properties by name: one copies
 * values across, the other compares a chosen set of values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VeldaDor
{
    public static class ObjectExtensionMethods
    {
        /// <summary>
        /// Copies all properties and values found in a parent object 
        /// to a another object. Only properties having the same name 
        /// and type will be copied. No exception will be thrown.
        /// </summary>
        /// <param name="self"></param>
        /// <param name="parent"></param>
        public static void CopyPropertiesFrom(this object self, object parent)
        {
            PropertyInfo[] parentProperties = parent.GetType().GetProperties();
            PropertyInfo[] childProperties = self.GetType().GetProperties();

            foreach (var parentProperty in parentProperties)
            {
                foreach (var childProperty in childProperties)
                {
                    // A child property is written only when name and type match exactly, the
                    // parent can be read and the child written; an int property does not receive a
                    // long of the same name. The break stops at the first match for each parent
                    // property.
                    if (parentProperty.Name == childProperty.Name &&
                        parentProperty.PropertyType == childProperty.PropertyType &&
                        parentProperty.CanRead && childProperty.CanWrite)
                    {
                        childProperty.SetValue(self, parentProperty.GetValue(parent));
                        break;
                    }
                }
            }
        }

        public static bool SelectedPropertiesAreEqual(this object target, object source, List<string> selecectedPropertyNames)
        {
            bool result = true;

            PropertyInfo[] oSourceProperties = source.GetType().GetProperties();
            PropertyInfo[] oTargetProperties = target.GetType().GetProperties();

            // A null or empty name list gives true without comparing anything.
            if (selecectedPropertyNames?.Count > 0)
            {
                foreach (var item in selecectedPropertyNames)
                {
                    var T = oTargetProperties.Where(s => s.Name == item).FirstOrDefault();
                    var S = oSourceProperties.Where(s => s.Name == item).FirstOrDefault();

                    // Uses static object.Equals, so boxed values compare by value and two nulls
                    // count as equal; &= keeps checking after a mismatch. Each listed name has to
                    // exist on both objects, as the lookup result is used directly.
                    result &= Equals(T.GetValue(target), S.GetValue(source));
                }

            }
            return result;
        }
    }
}
