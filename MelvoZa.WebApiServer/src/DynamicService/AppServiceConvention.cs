using Microsoft.AspNetCore.Mvc.ApplicationModels;
using System.Linq;

namespace MelvoZa.DynamicService
{
    /// <summary>
    /// Routes the controllers made from AppService classes: {Name}AppService.{Method} answers at api/services/{Name}/{Method}.
    /// </summary>
    public class AppServiceConvention : IApplicationModelConvention
    {
        public const string Suffix = "AppService";

        public void Apply(ApplicationModel application)
        {
            foreach (var controller in application.Controllers)
            {
                if (!controller.ControllerType.Name.EndsWith(Suffix))
                {
                    continue;
                }
                controller.ControllerName = controller.ControllerType.Name.Substring(0, controller.ControllerType.Name.Length - Suffix.Length);
                foreach (var action in controller.Actions)
                {
                    var template = $"api/services/{controller.ControllerName}/{action.ActionName}";
                    var selectors = action.Selectors.Where(s => s.AttributeRouteModel == null).ToList();
                    if (selectors.Count == 0 && action.Selectors.Count == 0)
                    {
                        action.Selectors.Add(new SelectorModel());
                        selectors = action.Selectors.ToList();
                    }
                    foreach (var selector in selectors)
                    {
                        selector.AttributeRouteModel = new AttributeRouteModel { Template = template };
                    }
                }
            }
        }
    }
}
