using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// A method of an input class that a condition calls; its answer is compared with the condition's value.
    /// </summary>
    public class InputMethod : InputDescribe
    {
        public InputMethod(MethodInfo method)
        {
            Describe(method.Name, method.GetCustomAttribute<DescriptionAttribute>()?.Description ?? method.Name);
            Parameters = method.GetParameters().Select(p => new InputMethodParameter(p)).ToList();
        }

        public List<InputMethodParameter> Parameters { get; set; }
    }
}
