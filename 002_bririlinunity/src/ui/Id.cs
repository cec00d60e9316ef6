/*
 * Integer identifier tied to the type that created it: the Key, the owning type's full name plus
 * '.' plus the value, decides equality, while the value converts implicitly to int and compares
 * against ints. The creating type comes from the caller's stack frame unless given, and the
 * display name is found lazily by reflecting that type's static fields for the one holding this
 * instance. Strings are interned through a shared list, and Serialize and Deserialize move name,
 * type, key and value in that order.
 */
using System;
using java.io;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using bririlin.unity.util;

namespace bririlin.unity.ui
{
    /// <summary>
    /// Idクラス。
    /// たまたま重複しても(別なクラスでHOGEクラスのIDを作っている等)、
    /// アサートで問題を指摘してくれる
    /// </summary>
    public class Id : ISerializable
    {
        /// <summary>
        /// Interned strings; each distinct string is stored once and never removed, and lookup is
        /// linear.
        /// </summary>
        private static List<String> cache_ = new List<string>();

        /// <summary>
        /// Value -1 with no type gives an empty Key.
        /// </summary>
        internal static Id Empty = new Id(-1, null);

        public Id() : this(-1)
        {
            ;
        }

        public int Value
        {
            get;
            private set;
        } = -1;

        public string Name
        {
            get
            {
                if (name_ == null)
                {
                    name_ = "Unknown";
                    if (type_ != null)
                    {
                        FieldInfo[] fields = type_.GetFields(
                            BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        for (int i = 0; i < fields.Length; i++)
                        {
                            object obj = fields[i].GetValue(null);
                            // Casting to object compares references, bypassing the Key-based ==
                            // overload; with no break, the last matching field wins.
                            if (obj == (object)this)
                            {
                                name_ = fields[i].Name;
                            }
                        }
                    }
                }
                return name_;
            }
        }
        private string name_;

        private Type type_;

        public string Type
        {
            get;
            private set;
        }

        public string Key
        {
            get;
            private set;
        }

        public static bool operator ==(Id a, int b)
        {
            return a.Value == b;
        }

        public static bool operator !=(Id a, int b)
        {
            return a.Value != b;
        }

        /// <summary>
        /// Compares Keys only, so both operands must be non-null.
        /// </summary>
        public static bool operator ==(Id a, Id b)
        {
            return a.Key == b.Key;
        }

        public static bool operator !=(Id a, Id b)
        {
            return a.Key != b.Key;
        }

        public static implicit operator int(Id id)
        {
            return id.Value;
        }

        public Id(int id)
        {
            // Frame 1 is the method that called this constructor; its reflected type becomes the
            // owner. When no method is available the Id has no type and its Key is the bare
            // number.
            StackFrame frame = new StackFrame(1);
            Type type = null;
            if (frame.GetMethod() != null)
            {
                type = frame.GetMethod().ReflectedType;
            }
            Init(id, type);
        }

        public Id(int id, Type type)
        {
            Init(id, type);
        }

        private void Init(int id, Type type)
        {
            type_ = type;
            Value = id;
            Type = "";
            if (type != null)
            {
                Type = type.FullName;
            }
            if (Value == -1)
            {
                Key = "";
            }
            else
            {
                if (type != null)
                {
                    // Key is still null here, and null + string yields the string, so Key becomes
                    // "a.b.Foo.3" for type a.b.Foo and value 3, or "3" with no type.
                    Key += Type + ".";
                }
                Key = Regist(Key + Value);
            }
        }

        public override string ToString()
        {
            // Example: Type a.b.Foo, Name EVT_X, Value 2 gives "Foo.EVT_X(2)"; an empty Type
            // leaves "EVT_X(2)".
            String str = Name + "(" + Value + ")";
            if (Type != null)
            {
                int n = Type.LastIndexOf('.');
                if (n != -1)
                {
                    str = Type.Substring(n + 1) + "." + str;
                }
            }
            return str;
        }

        public void Serialize(OutputStream stream)
        {
            // Reading Name here runs the reflection lookup; Deserialize sets name_ directly since
            // type_ is not restored.
            StreamUtil.WriteString(stream, Name);
            StreamUtil.WriteString(stream, Type);
            StreamUtil.WriteString(stream, Key);
            StreamUtil.WriteInt(stream, Value);
        }

        public void Deserialize(InputStream stream)
        {
            name_ = Regist(StreamUtil.ReadString(stream));
            Type = Regist(StreamUtil.ReadString(stream));
            Key = Regist(StreamUtil.ReadString(stream));
            Value = StreamUtil.ReadInt(stream);
        }

        // 文字列のキャッシュ処理
        private static String Regist(String s)
        {
            if (s != null)
            {
                int n = cache_.IndexOf(s);
                if (n != -1)
                {
                    s = cache_[n];
                }
                else
                {
                    cache_.Add(s);
                }
            }
            return s;
        }

        public override bool Equals(object obj)
        {
            if (obj is int)
            {
                return (int)obj == Value;
            }
            if (obj is Id)
            {
                return (((Id)obj).Key == Key);
            }
            return base.Equals(obj);
        }
    }
}
