/*
 * Declares a single parameterless configuration step for modules to implement.
 */
namespace Oblatix.ManicTime.Shared.Ioc
{
    public interface IModuleConfigurator
    {
        void Configure();
    }
}
