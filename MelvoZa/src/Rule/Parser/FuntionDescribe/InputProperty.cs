using System.ComponentModel;
using System.Reflection;

namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// A property of an input class that a condition compares.
    /// </summary>
    public class InputProperty : InputDescribe
    {
        public InputProperty(PropertyInfo property)
        {
            Describe(property.Name, property.GetCustomAttribute<DescriptionAttribute>()?.Description ?? property.Name);
        }
    }
}
