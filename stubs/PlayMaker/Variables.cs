// Stand-in for PlayMaker (HutongGames.PlayMaker), a host that is not rebuilt: it runs, it does not draw.
// FSM variables (reference types, shared by every action that holds the same object) and attributes.
using System;

namespace HutongGames.PlayMaker
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>
    /// This holds only a value. Unlike PlayMaker's variables, it has no name and cannot be bound to
    /// an FSM variable.
    /// </summary>
    public class FsmBool
    {
        private volatile bool m_Value;

        public FsmBool()
        {
        }

        public FsmBool(bool value)
        {
            m_Value = value;
        }

        public bool Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override string ToString()
        {
            return m_Value.ToString();
        }
    }

    public class FsmString
    {
        private volatile string m_Value = "";

        public FsmString()
        {
        }

        public FsmString(string value)
        {
            m_Value = value;
        }

        public string Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public override string ToString()
        {
            return m_Value;
        }
    }

    public class FsmEnum
    {
        private volatile Enum m_Value;

        public FsmEnum()
        {
        }

        public FsmEnum(Type enumType)
        {
            EnumType = enumType;
            m_Value = (Enum)Enum.ToObject(enumType, 0);
        }

        public FsmEnum(Enum value)
        {
            Value = value;
        }

        public Type EnumType { get; private set; }

        public Enum Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                if (value != null)
                {
                    EnumType = value.GetType();
                }
            }
        }

        public override string ToString()
        {
            return m_Value == null ? "" : m_Value.ToString();
        }
    }
}
