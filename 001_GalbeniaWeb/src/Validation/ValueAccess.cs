/*
 * Strategies for reading the value a validation node checks from its source object: the source
 * itself, an enumerator over it, or a field or property read by reflection. The member-based forms
 * also report the declared type of the value.
 */
using System.Collections;
using System;
using System.Reflection;
namespace Galbenia.Web.Validation
{
    internal abstract class ValueAccess
    {
        public abstract object GetValue(object source);
    }

    internal sealed class ObjectValueAccess : ValueAccess
    {
        /// <exclude/>
        public override object GetValue(object source)
        {
            // Used by ValidationNode for each collection element, which is already the value to
            // check.
            return source;
        }
    }

    internal sealed class EnumerableValueAccess : ValueAccess
    {
        /// <exclude/>
        public override object GetValue(object source)
        {
            // The source must be IEnumerable or the cast throws; ValidationNode walks the returned
            // enumerator element by element.
            return ((IEnumerable)source).GetEnumerator();
        }
    }

    // used when a valueaccess associated to a validation object
    // is actually pointing to a field or property
    internal abstract class MemberValueAccess : ValueAccess
    {
        /// <exclude/>
        public abstract Type ValueType { get; }
    }

    internal sealed class FieldValueAccess : MemberValueAccess
    {
        public FieldValueAccess(FieldInfo fieldInfo)
        {
            this.fieldInfo = fieldInfo;
        }

        /// <exclude/>
        public override object GetValue(object source)
        {
            return fieldInfo.GetValue(source);
        }

        /// <exclude/>
        public override Type ValueType
        {
            get { return fieldInfo.FieldType; }
        }

        private FieldInfo fieldInfo;
    }

    internal sealed class PropertyValueAccess : MemberValueAccess
    {
        public PropertyValueAccess(PropertyInfo propertyInfo)
        {
            this.propertyInfo = propertyInfo;
        }

        /// <exclude/>
        public override object GetValue(object source)
        {
            // The null index argument means only non-indexed properties can be read.
            return propertyInfo.GetValue(source, null);
        }

        /// <exclude/>
        public override Type ValueType
        {
            get { return propertyInfo.PropertyType; }
        }

        private PropertyInfo propertyInfo;
    }
}
