using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// An input class of the rule engine (an object a rule is evaluated against), described from its public
    /// properties and methods.
    /// </summary>
    public class InputClassInfo : InputDescribe
    {
        public InputClassInfo(Type type)
        {
            Describe(type.Name, type.GetCustomAttribute<DescriptionAttribute>()?.Description ?? type.Name);
            PropertyList = type.GetProperties().Select(p => new InputProperty(p)).ToList();
            MethodList = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(m => !m.IsSpecialName)
                .Select(m => new InputMethod(m))
                .ToList();
        }

        public List<InputProperty> PropertyList { get; set; }

        public List<InputMethod> MethodList { get; set; }
    }
}
