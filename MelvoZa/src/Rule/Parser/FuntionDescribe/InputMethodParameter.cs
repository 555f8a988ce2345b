using System.Reflection;

namespace MelvoZa.Rule.Parser.FuntionDescribe
{
    /// <summary>
    /// A parameter of an input class's method.
    /// </summary>
    public class InputMethodParameter : InputDescribe
    {
        public InputMethodParameter(ParameterInfo parameter)
        {
            Describe(parameter.Name, parameter.Name);
        }
    }
}
