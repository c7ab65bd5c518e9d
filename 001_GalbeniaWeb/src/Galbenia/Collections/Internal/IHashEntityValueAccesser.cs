/*
 * Internal contract to read a typed value from, and write a value to, a HashEntity by key.
 */
using System;
using Galbenia.Serialization.Xml;

namespace Galbenia.Collections.Internal
{
	internal interface IHashEntityValueAccesser
	{
		object GetValue(HashEntity instance, string key, Type type);
		void SetValue(HashEntity instance, string key, object value);
	}
}
