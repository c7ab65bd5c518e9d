/*
 * Builds client script text for validation. ValidatorScript writes one $createValidator call, and
 * ValidatorScriptNode arranges such calls in a tree keyed by tag and renders it recursively as a
 * JavaScript object literal. All nodes of a tree share one root, which records whether any node
 * received a validator.
 */
using System.Collections.Generic;
using System.Text;
using Galbenia.Web.Ajax;
namespace Galbenia.Web.Validation
{
    internal sealed class ValidatorScript
    {
        public void Render(StringBuilder script, JavaScriptSerializer serializer)
        {
            // scriptType is written unquoted, as a script expression; the properties argument is
            // left out when the dictionary is empty, giving $createValidator(T) instead of
            // $createValidator(T, {...}).
            script.Append("$createValidator(").Append(scriptType);
            if (properties.Count > 0)
            {
                script.Append(", ");
                serializer.Serialize(properties, script);
            }
            script.Append(")");
        }

        public ValidatorScript(string scriptType, Dictionary<string, object> properties)
        {
            this.scriptType = scriptType;
            this.properties = properties;
        }
        private string scriptType;
        private Dictionary<string, object> properties;
    }

    internal sealed class ValidatorScriptNode
    {
        private string tag;
        private ValidatorScriptNode root;
        private bool hasValidation;

        internal ValidatorScriptNode Root
        {
            set { root = value; }
        }

        public bool HasValidation
        {
            get { return hasValidation; }
        }

        public ValidatorScriptNode(string tag)
        {
            this.tag = tag;
        }

        public string Tag
        { get { return this.tag; } }

        /// <summary>
        /// Root must be assigned first, through the Root setter or AddChild, or this throws a
        /// NullReferenceException.
        /// </summary>
        public void AddValidator(ValidatorScript validator)
        {
            this.validators.Add(validator);
            if (!root.hasValidation)
                root.hasValidation = true;
        }

        public void AddChild(ValidatorScriptNode node)
        {
            this.childNodes.Add(node);
            // Only the direct child takes the root; attach a node to its parent before adding its
            // own children, or those keep the root they had.
            node.root = this.root;
        }

        public void Render(StringBuilder script, JavaScriptSerializer serializer)
        {
            // Output shape: {"tag": [v1,v2], childNodes: [...]}; the tag is not escaped,
            // childNodes is an unquoted key, and that part is omitted when there are no children.
            script.Append("{\"").Append(Tag).Append("\": [");
            bool noComma = true;
            for (int i = 0; i < validators.Count; i++)
            {
                if (noComma == false) script.Append(',');
                else noComma = false;
                validators[i].Render(script, serializer);
            }
            script.Append("]");
            if (childNodes.Count > 0)
            {
                script.Append(", childNodes: [");
                noComma = true;
                for (int i = 0; i < childNodes.Count; i++)
                { 
                    if (noComma == false) script.Append(',');
                    else noComma = false;
                    childNodes[i].Render(script, serializer);
                }
                script.Append("]");
            }
            script.Append("}");
        }

        private List<ValidatorScript> validators = new List<ValidatorScript>();
        private List<ValidatorScriptNode> childNodes = new List<ValidatorScriptNode>();
    }
}
