/*
 * Builds a dependency container. CreateContainer passes a new builder to the overridable
 * registration step and then builds it, while that step registers the API provider and
 * business-code services in the shared SimpleIoc default instance.
 */
using Autofac;
using RallaTec.Providers;
using GalaSoft.MvvmLight.Ioc;

namespace RallaTec.BusinessCode
{
    public class AppSetup
    {
        public IContainer CreateContainer()
        {
            var cb = new ContainerBuilder();
            RegisterDepenencies(cb);
            return cb.Build();
        }

        protected virtual void RegisterDepenencies(ContainerBuilder cb)
        {
            //register your services 
            SimpleIoc.Default.Register<IApiProvider, ApiProvider>();

            SimpleIoc.Default.Register<IBusinessCode,BuisnessCode>();
        }
    }
}
