/*
 * Base of every operation: its code and the reply, read into the Response's fields by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    /// <summary>
    /// Carries an operation's code and copies a reply table into the response object.
    /// OperationClient calls Fill with the Hashtable found under key 0 of the reply. Fill matches
    /// each key to a public field of the same name and converts the value to that field's type.
    /// </summary>
    public abstract class OperationHandler : IOperationHandler
    {
        readonly byte m_code;

        protected OperationHandler(EOpCode code)
        {
            m_code = (byte)code;
        }

        public byte Code { get { return m_code; } }

        protected abstract object ResponseObject { get; }

        public void Fill(Hashtable fields)
        {
            if (fields == null)
                return;
            var target = ResponseObject;
            foreach (DictionaryEntry kv in fields)
            {
                // Type.GetField(string) finds public fields only. A key with no matching field is
                // skipped, so Reply field names must match the reply keys exactly, such as
                // "m_bSuccess".
                var field = target.GetType().GetField((string)kv.Key);
                if (field != null)
                    field.SetValue(target, Convert(kv.Value, field.FieldType));
            }
        }

        public static object Convert(object value, Type type)
        {
            // A value that already has the right type passes through. An enum field takes the raw
            // number through Enum.ToObject. Dictionary<int, string> is rebuilt with each key
            // converted to int, so a boxed byte key 3 becomes 3. Anything else goes through
            // ChangeType, so a boxed long 5 becomes an int field's 5.
            if (value == null || type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (type == typeof(Dictionary<int, string>))
            {
                var dict = new Dictionary<int, string>();
                foreach (DictionaryEntry kv in (IDictionary)value)
                    dict[System.Convert.ToInt32(kv.Key)] = (string)kv.Value;
                return dict;
            }
            return System.Convert.ChangeType(value, type);
        }
    }

    public abstract class OperationHandler<TResponse> : OperationHandler where TResponse : new()
    {
        /// <summary>
        /// A new Handler gets a fresh Response, so a field missing from the reply keeps the default
        /// from its Reply class.
        /// </summary>
        public TResponse Response = new TResponse();

        protected OperationHandler(EOpCode code) : base(code)
        {
        }

        protected override object ResponseObject { get { return Response; } }
    }
}
