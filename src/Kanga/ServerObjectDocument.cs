/*
 * Fills an object's fields by key from a decoded JSON Hashtable. Each subclass overrides
 * AddMappings, calling the base first, to pair server keys with fields named by lambdas.
 * FromHashtable builds that map on first use, then sets every mapped field whose key is present.
 * ConvertValue turns each value into the field's type and recurses into arrays and nested
 * documents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Kanga
{
    /// <summary>
    /// A document of the server: each subclass maps the server's keys onto its fields, and
    /// FromHashtable fills them from the decoded server JSON.
    /// </summary>
    [System.Serializable]
    public class ServerObjectDocument
    {
        /// <summary>
        /// Filled from the "id" key, which the base AddMappings maps for every subclass.
        /// </summary>
        public string id;

        /// <summary>
        /// Not serialized, so each instance builds its map on its own first FromHashtable call.
        /// </summary>
        [NonSerialized] private Dictionary<string, FieldInfo> m_mappings;

        protected virtual void AddMappings()
        {
            AddMapping("id", () => this.id, false);
        }

        /// <summary>
        /// Records which field the server key fills; the lambda names the field.
        /// </summary>
        protected void AddMapping(string serverKey, Expression<Func<object>> field, bool required)
        {
            // A lambda naming a value-type field such as an int is wrapped in a conversion to
            // object, so the conversion is stripped first. The remaining body must be a field
            // access, or the casts below throw.
            Expression body = field.Body is UnaryExpression convert ? convert.Operand : field.Body;
            // Mapping a key a second time replaces the earlier field.
            m_mappings[serverKey] = (FieldInfo)((MemberExpression)body).Member;
        }

        /// <summary>
        /// An absent key leaves its field alone.
        /// </summary>
        public void FromHashtable(Hashtable table)
        {
            if (m_mappings == null)
            {
                m_mappings = new Dictionary<string, FieldInfo>();
                AddMappings();
            }
            // A key present with a JSON null gives null from ConvertValue, and that null is what
            // gets set on the field.
            foreach (KeyValuePair<string, FieldInfo> mapping in m_mappings)
            {
                if (table.ContainsKey(mapping.Key))
                {
                    mapping.Value.SetValue(this, ConvertValue(mapping.Value.FieldType, table[mapping.Key]));
                }
            }
        }

        private static object ConvertValue(Type type, object value)
        {
            if (value == null)
            {
                return null;
            }
            // The decoder yields int, long or double, so ChangeType converts between them; for
            // example, a decoded long 7 fills an int field. A value beyond the Int32 range throws
            // OverflowException.
            if (type == typeof(int) || type == typeof(long))
            {
                return Convert.ChangeType(value, type);
            }
            // The value must be a Hashtable with string keys; each value goes through
            // Convert.ToInt32.
            if (type == typeof(Dictionary<string, int>))
            {
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                foreach (DictionaryEntry entry in (Hashtable)value)
                {
                    dictionary[(string)entry.Key] = Convert.ToInt32(entry.Value);
                }
                return dictionary;
            }
            // Each element is converted by recursion, so a JSON array of objects fills an array of
            // document types. A value that is not an ArrayList falls through unchanged.
            if (type.IsArray && value is ArrayList list)
            {
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(ConvertValue(type.GetElementType(), list[i]), i);
                }
                return array;
            }
            // Creates the declared field type, which needs a public parameterless constructor, and
            // fills it from the nested table.
            if (typeof(ServerObjectDocument).IsAssignableFrom(type) && value is Hashtable table)
            {
                ServerObjectDocument document = (ServerObjectDocument)Activator.CreateInstance(type);
                document.FromHashtable(table);
                return document;
            }
            // Strings, bools, doubles and any unmatched case come back unchanged, so the value
            // must already suit the field, or SetValue throws.
            return value;
        }
    }
}
