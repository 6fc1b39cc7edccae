/*
 * Checks how the plugin service finds plugin types, orders them by the services they expose and
 * need, resolves types and assemblies, starts and stops them against a RootServiceProvider, and
 * scans folders for plugin assemblies. Collect builds a PluginInformationCollection straight from
 * types, without any discovery. The class joins the Framework collection, so it never runs in
 * parallel with other tests in that collection.
 */
using System;
using System.IO;
using System.Reflection;
using Sollano.Framework.Core;
using Sollano.Framework.Core.Reflection;
using Sollano.Framework.IO;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class PluginServiceTests
    {
        /// <summary>
        /// A new provider per test instance keeps services registered in one test out of the next.
        /// </summary>
        private readonly RootServiceProvider _provider = new RootServiceProvider();

        private PluginInformationCollection Collect(params Type[] types)
        {
            PluginInformationCollection plugins = new PluginInformationCollection();
            foreach (Type type in types)
            {
                plugins.Add(new PluginInformation(type));
            }
            return plugins;
        }

        [Fact]
        public void LoadPluginInformationsFindsPluginsWithTheirServices()
        {
            PluginService service = new PluginService(_provider);
            // Passing the test assembly's name makes the service scan that assembly for plugin
            // types.
            PluginInformationCollection plugins = service.LoadPluginInformations(typeof(GreeterPlugin).Assembly.GetName());

            PluginInformation greeter = Array.Find(plugins.Plugins, p => p.FullyQualifiedTypeName == typeof(GreeterPlugin).FullName);
            PluginInformation user = Array.Find(plugins.Plugins, p => p.FullyQualifiedTypeName == typeof(GreeterUserPlugin).FullName);
            Assert.Contains(new TypeInformation(typeof(IGreeter)), greeter.ExposedServices);
            Assert.Contains(new TypeInformation(typeof(IGreeter)), user.ServiceDependencies);
            // The collection's ServiceDependencies keeps only needs that no plugin in it exposes:
            // GreeterPlugin provides IGreeter, so that need drops out, while IUnprovidedService
            // stays.
            Assert.Contains(new TypeInformation(typeof(IUnprovidedService)), plugins.ServiceDependencies);
            Assert.DoesNotContain(new TypeInformation(typeof(IGreeter)), plugins.ServiceDependencies);
        }

        [Fact]
        public void ProviderComesBeforeThePluginThatNeedsIt()
        {
            // GreeterUserPlugin is added first, yet GreeterPlugin ends up first because it
            // provides the IGreeter the other one needs.
            PluginInformationCollection plugins = Collect(typeof(GreeterUserPlugin), typeof(GreeterPlugin));

            Assert.Equal(typeof(GreeterPlugin).FullName, plugins.Plugins[0].FullyQualifiedTypeName);
            Assert.Equal(typeof(GreeterUserPlugin).FullName, plugins.Plugins[1].FullyQualifiedTypeName);
            Assert.Empty(plugins.ServiceDependencies);

            plugins = Collect(typeof(VFSServicePlugin), typeof(GreeterUserPlugin), typeof(FileGreeterPlugin));
            // In the expected order VFSServicePlugin leads, and FileGreeterPlugin comes ahead of
            // GreeterUserPlugin, which depends on IGreeter.
            Assert.Equal(new string[] { typeof(VFSServicePlugin).FullName, typeof(FileGreeterPlugin).FullName, typeof(GreeterUserPlugin).FullName },
                Array.ConvertAll(plugins.Plugins, p => p.FullyQualifiedTypeName));
        }

        [Fact]
        public void TypesAndAssembliesAreResolvedFromTheReferences()
        {
            PluginService service = new PluginService(_provider);
            service.ReferenceAssembly(typeof(VFSServicePlugin).Assembly.GetName());
            service.ReferenceAssembly(typeof(GreeterPlugin).Assembly.GetName());

            Assert.Equal(typeof(GreeterPlugin), service.GetType(typeof(GreeterPlugin).FullName, true));
            // With true, an unknown type name throws TypeLoadException.
            Assert.Throws<TypeLoadException>(() => service.GetType("Sollano.Framework.Tests.Missing", true));
            // The XML assembly resolves to the same assembly object that is already loaded.
            Assert.Same(typeof(System.Xml.XmlDocument).Assembly, service.GetAssembly(typeof(System.Xml.XmlDocument).Assembly.GetName()));
        }

        [Fact]
        public void RunPluginsStartsThemOnceAndDisposeStopsThem()
        {
            PluginService service = new PluginService(_provider);

            // RunPlugins returns true once every plugin has started, after which GreeterPlugin's
            // IGreeter answers through the provider.
            Assert.True(service.RunPlugins(Collect(typeof(GreeterUserPlugin), typeof(GreeterPlugin))));
            IGreeter greeter = _provider.GetService<IGreeter>();
            Assert.Equal("Hello you", greeter.Greet("you"));
            Assert.IsType<GreeterUserPlugin>(service.GetPlugin(new PluginInformation(typeof(GreeterUserPlugin))));

            // Running GreeterPlugin again succeeds, and the registered IGreeter stays the same
            // object.
            Assert.True(service.RunPlugin<GreeterPlugin>());
            Assert.Same(greeter, _provider.GetService<IGreeter>());

            // Disposing removes the registered services, and any later run throws
            // ObjectDisposedException.
            service.Dispose();
            Assert.Null(_provider.GetService<IGreeter>());
            Assert.Throws<ObjectDisposedException>(() => service.RunPlugin<GreeterPlugin>());
        }

        [Fact]
        public void MissingDependencyStartsNothing()
        {
            PluginService service = new PluginService(_provider);

            // One plugin's dependency cannot be met, so RunPlugins returns false and starts none
            // of them; even GreeterPlugin's IGreeter stays unregistered.
            Assert.False(service.RunPlugins(Collect(typeof(GreeterPlugin), typeof(OrphanPlugin))));
            Assert.Null(_provider.GetService<IGreeter>());
            // With no IGreeter registered, a plugin that needs it also fails to run.
            Assert.False(service.RunPlugin<GreeterUserPlugin>());
        }

        [Fact]
        public void LoadPluginInformationsFromFolderSkipsIgnoredAndForeignDlls()
        {
            string folder = FrameworkFixture.NewFolder();
            string io = typeof(VFSServicePlugin).Assembly.Location;
            File.Copy(io, Path.Combine(folder, "Sollano.Framework.IO.dll"));
            Directory.CreateDirectory(Path.Combine(folder, "more"));
            File.Copy(io, Path.Combine(folder, "more/Skipped.dll"));
            // native.dll is not a .NET assembly and is expected to be skipped rather than stop the
            // scan.
            File.WriteAllText(Path.Combine(folder, "native.dll"), "not an assembly");
            PluginService service = new PluginService(_provider);
            // The upper-case name still excludes more/Skipped.dll, so ignored names compare
            // without case; the file would otherwise be found because subfolders are scanned.
            service.AssembliesToIgnore = new string[] { "SKIPPED.DLL" };

            PluginInformation[] plugins = service.LoadPluginInformations(folder).Plugins;

            // Only the copied IO assembly contributes a plugin.
            Assert.Single(plugins);
            Assert.Equal(typeof(VFSServicePlugin).FullName, plugins[0].FullyQualifiedTypeName);
        }
    }
}
