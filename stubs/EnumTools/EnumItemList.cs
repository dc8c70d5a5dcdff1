// Stand-in for the EnumTools library: a list of an enum's values with their [Description] texts
// (the member name where none is given). Only the members LORVAVEX calls, written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace EnumTools
{
    public class EnumItem
    {
        public EnumItem(object value, string text)
        {
            Value = value;
            Text = text;
        }

        public object Value { get; private set; }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }
    }

    public class EnumItemList : List<EnumItem>
    {
        private Type enumType;

        public EnumItemList()
        {
        }

        public EnumItemList(Type enumType)
        {
            EnumType = enumType;
        }

        public Type EnumType
        {
            get { return enumType; }
            set
            {
                enumType = value;
                Clear();
                if (value == null || !value.IsEnum) return;
                foreach (var field in value.GetFields().Where(f => f.IsStatic))
                {
                    var description = field.GetCustomAttributes(typeof(DescriptionAttribute), false)
                        .OfType<DescriptionAttribute>().FirstOrDefault();
                    Add(new EnumItem(field.GetValue(null), description != null ? description.Description : field.Name));
                }
            }
        }

        public EnumItem FindItemByValue(object value)
        {
            return this.FirstOrDefault(item => Equals(item.Value, value));
        }
    }
}
