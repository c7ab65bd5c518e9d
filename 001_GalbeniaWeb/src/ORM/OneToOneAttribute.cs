/*
 * Attributes that map properties in the ORM layer: FieldAttribute holds an alternative field name,
 * and two sealed subclasses extend it for one-to-one relations. OneToOneCopyAttribute names the
 * related type and the property to copy from it, while OneToOneAttribute records which property
 * holds the foreign key, if any. The subclass constructors reject an empty field name.
 */
using System;

namespace Galbenia.Web.ORM
{
    /// <summary>
    /// 允许定义字段的另一种名称
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FieldAttribute : System.Attribute
    {
        private string fieldName;

        public FieldAttribute(string fieldName)
        {
            this.fieldName = fieldName;
        }

        public string FieldName
        {
            get { return fieldName; }
        }
    }

    public sealed class OneToOneCopyAttribute : FieldAttribute
    {
        /// <param name="fieldName">
        /// 当前对象中的属性名
        /// </param>
        /// <param name="foreignType">
        /// 对方类型
        /// </param>
        /// <param name="copyFieldName">
        /// 对方对象中的属性名
        /// </param>
        public OneToOneCopyAttribute(string fieldName, Type foreignType,
            string copyFieldName)
            : base(fieldName)
        {
            // The base constructor has already stored fieldName when this check runs, but the
            // throw means no attribute with an empty name is ever created.
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            if (foreignType == null)
            {
                throw new ArgumentNullException("foreignType");
            }
            if (string.IsNullOrEmpty(copyFieldName))
            {
                throw new ArgumentNullException("foreignFieldName");
            }

            // After the checks every instance has a non-null ForeignType and a non-empty
            // CopyFieldName; ForeignKey stays null unless set through its public setter.
            this.ForeignType = foreignType;
            this.CopyFieldName = copyFieldName;
        }

        public Type ForeignType
        {
            get;
            private set;
        }

        /// <summary>
        /// 对方表的属性名称
        /// </summary>
        public string CopyFieldName
        {
            get;
            private set;
        }

        /// <summary>
        /// 取自本记录的何处编机。根据是否主健的情况可能为null
        /// 与FieldName以及CopyFieldName无关，专供主外健采用
        /// </summary>
        public string ForeignKey { get; set; }
    }


    public sealed class OneToOneAttribute : FieldAttribute
    {
        private string foreignKey;

        /// <summary>
        /// With this overload a foreign key can't be supplied, so ForeignKey always reads null.
        /// </summary>
        public OneToOneAttribute(string fieldName):this(fieldName,null)
        {
        }

        /// <summary>
        /// 一对一映射
        /// </summary>
        /// <param name="fieldName">当前的属性名称</param>
        /// <param name="foreignKey">null:表示 当前这个对象就是“一”端。 否则 外健所在的属性</param>
        public OneToOneAttribute(string fieldName, string foreignKey)
            : base(fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }

            this.foreignKey = foreignKey;
        }

        /// <summary>
        /// 取自本记录的何处编机。根据是否主健的情况可能为null
        /// </summary>
        public string ForeignKey
        {
            get { return foreignKey; }
        }
    }
}
