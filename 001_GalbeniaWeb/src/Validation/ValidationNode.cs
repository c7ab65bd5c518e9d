/*
 * Tree node that validates one value taken from a target object: it runs its own validators, then
 * either applies itself to each element of a collection or hands the value to its child nodes.
 * Each node reads its value through a ValueAccess, so children read from the parent's value.
 */
using System.Collections.Generic;
using System.Collections;
namespace Galbenia.Web.Validation
{
    internal sealed class ValidationNode
    {
        public ValidationNode(ValueAccess valueAccess, string tag)
        {
            this.valueAccess = valueAccess;
            this.tag = tag;
        }

        /// <summary>
        /// The clone shares this node's validator and child lists rather than copying them, so
        /// adding to either node changes both; only the value access differs.
        /// </summary>
        public ValidationNode Clone(ValueAccess valueAccess)
        {
            return new ValidationNode(valueAccess, this.tag)
            {
                validators = this.validators,
                childNodes = this.childNodes
            };
        }

        public string Tag { get { return this.tag; } }

        internal void AddValidator(Validator validator)
        {
            this.validators.Add(validator);
        }

        public void AddChild(ValidationNode node)
        {
            this.childNodes.Add(node);
        }

        public List<ValidationNode>  ChildNodes
        { get  { return childNodes; } }

        /// <exclude/>
        public void Validate(object target, string key, ValidationResults validationResults)
        {
            object value = this.valueAccess.GetValue(target);

            foreach (Validator validator in this.validators)
            {
                validator.Validate(value, key, validationResults);
            }

            // IsValid covers all results gathered so far, from other nodes too, so any earlier
            // failure stops the walk below this node.
            if (!validationResults.IsValid)
                return;

            if (value == null)
                return;

            {
                // Strings are enumerable but are validated as single values. For a list [a, b] the
                // validators above already ran on the list, then clones check each element with
                // keys "[0]", "[1]", stopping at the first element that adds a result.
                if (value is IEnumerable && !(value is string))
                    value = ((IEnumerable)value).GetEnumerator();
                if (value is IEnumerator)
                {
                    IEnumerator enumerator = (IEnumerator)value;
                    int nValidationResults = validationResults.Count;
                    int nIndex = 0;
                    while (enumerator.MoveNext())
                    {
                        ValidationNode validationNode =
                            this.Clone(new ObjectValueAccess());
                        validationNode.Validate(enumerator.Current,
                            "[" + nIndex + "]", validationResults);
                        if (validationResults.Count>nValidationResults)
                            return;
                        nIndex++;
                    }
                    // Child nodes reach a collection only through the per-element clones, never
                    // the collection itself.
                    return;
                }
            }

            foreach (ValidationNode child in ChildNodes)
            {
                child.Validate(value, key, validationResults);
            }
        }

        private ValueAccess valueAccess;
        private string tag;
        private List<Validator> validators = new List<Validator>();
        private List<ValidationNode> childNodes=new List<ValidationNode>();
    }
}
