/*
 * Autofac module that finds every public, concrete ICommand class in this assembly and registers
 * each one. It also registers a single CommandFactory over that same type list, and a single
 * BackupService.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Oblatix.ManicTime.Common.Backup;
using Oblatix.ManicTime.Mtc.Commands;
using Oblatix.ManicTime.Shared.Helpers;

namespace Oblatix.ManicTime.Mtc
{
    public class MtcModule : Autofac.Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            var commandTypes = FindCommandTypes(Assembly.GetExecutingAssembly());
            commandTypes.Each(t => builder.RegisterType(t));
            // The delegate resolves IComponentContext again instead of keeping c, because
            // Autofac's context argument is only valid during the registration call itself.
            builder.Register(c => new CommandFactory(commandTypes, c.Resolve<IComponentContext>().Resolve)).SingleInstance();

            builder.RegisterType<BackupService>().SingleInstance();
        }

        private Type[] FindCommandTypes(Assembly assembly)
        {
            return assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract && t.ImplementsInterface<ICommand>()).ToArray();
        }
    }
}
