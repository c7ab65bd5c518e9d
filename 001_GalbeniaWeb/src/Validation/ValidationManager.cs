/*
 * Runs server checks and emits client validation script from ValueValidatorAttribute rules on
 * parameters and on public properties and fields. GetNode lazily builds and caches one
 * ValidationNode tree per type, nesting member nodes only where member types carry rules, and the
 * Validate overloads use those trees. AddScriptMembers builds a parallel ValidatorScriptNode tree
 * from the same attributes, and Render serializes it only when it has validation. A set of the
 * types on the current path stops recursive types from looping.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Galbenia.Web.Ajax;

namespace Galbenia.Web.Validation
{
    /// <summary>
    /// 由类型成员和参数上的 <see cref="ValueValidatorAttribute"/> 进行服务器端验证，并输出客户端验证脚本。
    /// </summary>
    public static class ValidationManager
    {
        /// <summary>
        /// The cache is shared across calls and guarded by locking on itself; a type with no rules
        /// is stored as null, so TryGetValue finds it and it is not rebuilt.
        /// </summary>
        private static readonly Dictionary<Type, ValidationNode> nodes = new Dictionary<Type, ValidationNode>();

        /// <summary>
        /// Validates a parameter by its own attributes; hasValidation tells whether the parameter
        /// or its type has any rule at all.
        /// </summary>
        public static void Validate(ParameterInfo parameterInfo, object value, ValidationResults results, out bool hasValidation)
        {
            // Only attributes declared on the parameter itself count; each makes a validator for
            // the parameter type, keyed by the parameter name, and a null from CreateValidator is
            // skipped.
            var attributes = (ValueValidatorAttribute[])parameterInfo.GetCustomAttributes(typeof(ValueValidatorAttribute), false);
            foreach (ValueValidatorAttribute attribute in attributes)
            {
                Validator validator = attribute.CreateValidator(parameterInfo.ParameterType);
                if (validator != null)
                {
                    validator.Validate(value, parameterInfo.Name, results);
                }
            }
            // This overload does not walk the value's members; the GetNode call here also fills
            // the cache that the Type overload uses.
            hasValidation = attributes.Length > 0 || GetNode(parameterInfo.ParameterType) != null;
        }

        /// <summary>
        /// Validates the members of value by the attributes on its type's properties and fields.
        /// </summary>
        public static void Validate(Type type, object value, string key, ValidationResults results)
        {
            ValidationNode node = GetNode(type);
            // A null value skips the member checks.
            if (node != null && value != null)
            {
                node.Validate(value, key, results);
            }
        }

        /// <summary>
        /// The client validation tree of the type's members; false when none has a rule. The
        /// page may pass its serializer before it has made one (null).
        /// </summary>
        public static bool RenderScript(Type type, out string script, JavaScriptSerializer serializer)
        {
            script = null;
            var root = new ValidatorScriptNode("");
            root.Root = root;
            // A fresh set per call tracks the types on the current path.
            AddScriptMembers(root, type, new HashSet<Type>());
            return Render(root, serializer, ref script);
        }

        public static bool RenderScriptFromRule(string target, ValidationRule rule, out string script, JavaScriptSerializer serializer)
        {
            script = null;
            var node = new ValidatorScriptNode(target);
            node.Root = node;
            // The rule's validators attach to a single node named by target, with no member walk.
            foreach (ValueValidatorAttribute attribute in rule.Validators)
            {
                ValidatorScript validatorScript = attribute.CreateScript();
                if (validatorScript != null)
                {
                    node.AddValidator(validatorScript);
                }
            }
            return Render(node, serializer, ref script);
        }

        private static bool Render(ValidatorScriptNode node, JavaScriptSerializer serializer, ref string script)
        {
            // When there is no validator anywhere, script stays null and false is returned.
            if (!node.HasValidation)
            {
                return false;
            }
            var sb = new StringBuilder();
            // A missing serializer is created here.
            node.Render(sb, serializer ?? JavaScriptSerializer.CreateInstance());
            script = sb.ToString();
            return true;
        }

        private static void AddScriptMembers(ValidatorScriptNode parent, Type type, HashSet<Type> visiting)
        {
            // Leaf types, and types already on the current path, add nothing; this stops A → B → A
            // loops.
            if (!IsValidatable(type) || !visiting.Add(type))
            {
                return;
            }
            foreach (MemberInfo member in GetMembers(type))
            {
                var attributes = member.GetCustomAttributes(typeof(ValueValidatorAttribute), false);
                // Members that have neither their own attributes nor a rule-bearing type, as
                // GetNode reports it, are skipped.
                if (attributes.Length == 0 && GetNode(GetMemberType(member)) == null)
                {
                    continue;
                }
                var node = new ValidatorScriptNode(member.Name);
                parent.AddChild(node);
                foreach (ValueValidatorAttribute attribute in attributes)
                {
                    ValidatorScript validatorScript = attribute.CreateScript();
                    if (validatorScript != null)
                    {
                        node.AddValidator(validatorScript);
                    }
                }
                AddScriptMembers(node, GetMemberType(member), visiting);
            }
            // Removing the type afterwards lets a sibling branch walk the same type again; only
            // the current path is blocked.
            visiting.Remove(type);
        }

        private static ValidationNode GetNode(Type type)
        {
            lock (nodes)
            {
                ValidationNode node;
                if (!nodes.TryGetValue(type, out node))
                {
                    // The root node uses ObjectValueAccess and no tag; the build gets its own
                    // visiting set.
                    node = BuildNode(type, new ObjectValueAccess(), null, new HashSet<Type>());
                    nodes[type] = node;
                }
                return node;
            }
        }

        /// <summary>
        /// Null when neither the type nor anything below it carries a rule.
        /// </summary>
        private static ValidationNode BuildNode(Type type, ValueAccess access, string tag, HashSet<Type> visiting)
        {
            if (!IsValidatable(type) || !visiting.Add(type))
            {
                return null;
            }
            var node = new ValidationNode(access, tag);
            bool any = false;
            foreach (MemberInfo member in GetMembers(type))
            {
                ValueAccess memberAccess = member is PropertyInfo
                    ? (ValueAccess)new PropertyValueAccess((PropertyInfo)member)
                    : new FieldValueAccess((FieldInfo)member);
                Type memberType = GetMemberType(member);
                // Nested rules come first; the member's own validators then go onto that child, or
                // onto a new child when the member type has none.
                ValidationNode child = BuildNode(memberType, memberAccess, member.Name, visiting);
                foreach (ValueValidatorAttribute attribute in member.GetCustomAttributes(typeof(ValueValidatorAttribute), false))
                {
                    Validator validator = attribute.CreateValidator(memberType);
                    if (validator == null)
                    {
                        continue;
                    }
                    validator.Tag = member.Name;
                    if (child == null)
                    {
                        child = new ValidationNode(memberAccess, member.Name);
                    }
                    child.AddValidator(validator);
                }
                if (child != null)
                {
                    node.AddChild(child);
                    any = true;
                }
            }
            visiting.Remove(type);
            // A type counts only if at least one member produced a node; otherwise the result is
            // null, which GetNode caches.
            return any ? node : null;
        }

        private static bool IsValidatable(Type type)
        {
            // Primitives, enums, string, object, decimal, DateTime, arrays and every other type
            // from the core library assembly (such as List<T> or Guid) are leaves, so collection
            // elements are never walked.
            return type != null && !type.IsPrimitive && !type.IsEnum && type != typeof(string) && type != typeof(object)
                && type != typeof(decimal) && type != typeof(DateTime) && !type.IsArray
                && type.Assembly != typeof(object).Assembly;
        }

        private static IEnumerable<MemberInfo> GetMembers(Type type)
        {
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers need arguments and write-only properties can't be read, so both are
                // skipped.
                if (property.GetIndexParameters().Length == 0 && property.CanRead)
                {
                    yield return property;
                }
            }
            // Fields come after properties, so properties are visited first.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                yield return field;
            }
        }

        private static Type GetMemberType(MemberInfo member)
        {
            return member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
        }
    }
}
