/*
 * Building and running are kept apart. AddAttribute checks each attribute against the tag type
 * once and records whether the tag takes the expression or its value, so Run only has to evaluate.
 * Compile replaces the body with its compiled form. The first tag run on a context whose RootTag
 * is null becomes the root for every later tag on that context. A location is filled in only when
 * none is set, so an exception that already carries an inner element's location passes outward
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galbenia.Web.Script.Expression;

namespace Galbenia.Web.Script.Internal
{
    /// <summary>
    /// One element of a script: each run makes its tag, sets context, parent, root, location and
    /// attributes, and calls DoTag. A failure comes out as a ScriptException carrying the
    /// innermost element's location.
    /// </summary>
    internal class ElementScript : IScript
    {
        private readonly Type tagType;
        private readonly ITagFactory factory;
        private readonly string name;
        private readonly List<KeyValuePair<string, IExpression>> attributes = new List<KeyValuePair<string, IExpression>>();
        /// <summary>
        /// This list runs parallel to attributes, index for index: true means the tag gets the
        /// IExpression itself, false means it gets the evaluated value.
        /// </summary>
        private readonly List<bool> passExpression = new List<bool>();
        private readonly Location location;
        private IScript body;

        public ElementScript(Type tagType, ITagFactory factory, string name, Location location)
        {
            this.tagType = tagType;
            this.factory = factory;
            this.name = name;
            this.location = location;
        }

        public Type TagType { get { return tagType; } }

        public string Name { get { return name; } }

        public Location Location { get { return location; } }

        public IScript Body
        {
            get { return body; }
            set { body = value; }
        }

        /// <summary>
        /// A library tag must have a property named like the attribute; IExpression properties
        /// take the expression, the others its value.
        /// </summary>
        public void AddAttribute(string attributeName, IExpression value)
        {
            bool isExpression = false;
            // A tag with no type, or a DynaTag subclass, skips the property check, and its
            // attributes are always evaluated.
            if (tagType != null && !typeof(DynaTag).IsAssignableFrom(tagType))
            {
                PropertyInfo property = Tag.FindProperty(tagType, attributeName);
                if (property == null)
                {
                    throw new ScriptException("标签 <" + name + "> 没有属性“" + attributeName + "”") { Location = location };
                }
                isExpression = typeof(IExpression).IsAssignableFrom(property.PropertyType);
            }
            attributes.Add(new KeyValuePair<string, IExpression>(attributeName, value));
            passExpression.Add(isExpression);
        }

        public IScript Compile()
        {
            if (body != null)
            {
                // Compile may return a different script, so its result replaces the body.
                body = body.Compile();
            }
            return this;
        }

        public void Run(ScriptContext context, HtmlTextWriter writer)
        {
            try
            {
                // A factory, when set, is used instead of tagType, and a new tag is made on every
                // run.
                Tag tag = (Tag)(factory != null ? factory.CreateTag(name, null) : Activator.CreateInstance(tagType));
                tag.Context = context;
                // CurrentTag is read before this tag runs, so it is the tag that encloses this
                // element.
                tag.Parent = context.CurrentTag;
                if (context.RootTag == null)
                {
                    context.RootTag = tag;
                }
                tag.Root = context.RootTag;
                tag.Location = location;
                tag.body = body;
                for (int i = 0; i < attributes.Count; i++)
                {
                    IExpression value = attributes[i].Value;
                    // Evaluation happens on each run, so the value reflects the context at that
                    // moment.
                    tag.SetAttribute(attributes[i].Key, passExpression[i] ? value : value.Evaluate(context));
                }
                tag.DoTag(writer);
            }
            catch (BreakException)
            {
                // BreakException is rethrown as it is, so it is never wrapped as a
                // ScriptException.
                throw;
            }
            catch (ScriptException e)
            {
                if (e.Location == null)
                {
                    e.Location = location;
                }
                throw;
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps the tag's own exception, so it is unwrapped here to report the
                // real cause.
                throw Wrap(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                throw Wrap(e);
            }
        }

        private ScriptException Wrap(Exception e)
        {
            ScriptException scriptException = e as ScriptException ?? new ScriptException(e);
            if (scriptException.Location == null)
            {
                scriptException.Location = location;
            }
            return scriptException;
        }
    }
}
