/*
 * Internal enums for field kinds and log action kinds, numbered from zero in declaration order.
 */
using System.Diagnostics.CodeAnalysis;
using System.Web;

namespace Galbenia.Web.ORM.Internal
{
	internal enum FieldKind
	{
		Normal,
		PrimaryKey,
		OneToOne,
		OneToMany,
		OneToOneCopy
	}

	internal enum LogActionKind
	{
		Insert,
		Update,
		Delete,
		DeleteByKeyValue,
		DeleteDetail
	}
}
