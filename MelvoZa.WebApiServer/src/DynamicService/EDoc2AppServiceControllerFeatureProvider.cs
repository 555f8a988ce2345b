using Microsoft.AspNetCore.Mvc.Controllers;
using System;
using System.Linq;
using System.Reflection;

namespace MelvoZa.DynamicService
{
    /// <summary>
    /// Dynamic modelling: lets the given AppService classes serve as controllers beside the usual ones.
    /// </summary>
    public class EDoc2AppServiceControllerFeatureProvider : ControllerFeatureProvider
    {
        private readonly Type[] _appServiceTypes;

        public EDoc2AppServiceControllerFeatureProvider(params Type[] appServiceTypes)
        {
            _appServiceTypes = appServiceTypes;
        }

        protected override bool IsController(TypeInfo typeInfo)
        {
            if (_appServiceTypes.Contains(typeInfo.AsType()))
            {
                return true;
            }
            return base.IsController(typeInfo);
        }
    }
}
