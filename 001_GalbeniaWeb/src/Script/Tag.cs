using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using Galbenia.Web.Script.Expression;
using Galbenia.Web.Script.Internal;

namespace Galbenia.Web.Script
{
    /// <summary>
    /// Base of every script tag. The engine makes one instance per run of an element, sets its
    /// context, parent, root, location and attributes (bound to the public properties of the same
    /// name, case ignored), then calls DoTag; InvokeBody runs the element's children.
    /// </summary>
    public abstract partial class Tag : ITag
    {
        protected ScriptContext context;
        protected Tag parent;
        private Tag root;
        private Location location;
        internal IScript body;

        public abstract void DoTag(HtmlTextWriter writer);

        public ScriptContext Context
        {
            get { return context; }
            set { context = value; }
        }

        public Tag Root
        {
            get { return root; }
            set { root = value; }
        }

        public Tag Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public Location Location
        {
            get { return location; }
            set { location = value; }
        }

        /// <summary>
        /// Sets the property named like the attribute. An IExpression property takes the
        /// expression itself (a plain value is wrapped); other properties take the value converted
        /// to their type (enums by name, case ignored).
        /// </summary>
        public virtual void SetAttribute(string name, object value)
        {
            PropertyInfo property = FindProperty(GetType(), name);
            if (property == null)
            {
                throw new ScriptTagException("标签 " + GetType().Name + " 没有属性“" + name + "”");
            }
            property.SetValue(this, ConvertAttributeValue(value, property.PropertyType), null);
        }

        internal static PropertyInfo FindProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name,
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null && property.CanWrite && property.GetIndexParameters().Length == 0 ? property : null;
        }

        internal static object ConvertAttributeValue(object value, Type type)
        {
            if (typeof(IExpression).IsAssignableFrom(type))
            {
                return value is IExpression ? value : new ConstantExpression(value);
            }
            if (value is IExpression)
            {
                value = ((IExpression)value).EvaluateRecurse(null);
            }
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            string text = value as string;
            if (target.IsEnum)
            {
                return text != null ? Enum.Parse(target, text.Trim(), true) : Enum.ToObject(target, value);
            }
            if (text != null && target == typeof(bool))
            {
                text = text.Trim();
                return text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1"
                    || text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
            }
            if (text != null && text.Trim().Length == 0 && target.IsValueType)
            {
                return Activator.CreateInstance(target);
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        /// <summary>Runs the element's children with this tag as their parent.</summary>
        protected internal void InvokeBody(HtmlTextWriter writer)
        {
            if (body == null)
            {
                return;
            }
            context.PushTag(this);
            try
            {
                body.Run(context, writer);
            }
            finally
            {
                context.PopTag();
            }
        }

        /// <summary>Renders the children into a string instead of the page.</summary>
        protected string GetBodyText(bool indent)
        {
            StringBuilder builder = new StringBuilder();
            HtmlTextWriter writer = new HtmlTextWriter(builder, indent);
            InvokeBody(writer);
            return writer.Buffer;
        }

        /// <summary>The nearest enclosing tag of the type (a class or an interface), or null.</summary>
        public Tag FindAncestorWithType(Type type)
        {
            for (Tag tag = parent; tag != null; tag = tag.parent)
            {
                if (type.IsInstanceOfType(tag))
                {
                    return tag;
                }
            }
            return null;
        }

        public T GetParent<T>() where T : class
        {
            return FindAncestorWithType(typeof(T)) as T;
        }

        /// <summary>Makes a tag in code, as a child of this one in the same context.</summary>
        protected T CreateControl<T>() where T : Tag, new()
        {
            T tag = new T();
            tag.Context = context;
            tag.Root = root;
            tag.Parent = this;
            tag.Location = location;
            return tag;
        }

        /// <summary>Renders a tag made in code (it has no body of its own).</summary>
        public void RenderTag(HtmlTextWriter writer)
        {
            DoTag(writer);
        }
    }
}
