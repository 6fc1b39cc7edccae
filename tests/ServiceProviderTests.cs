/*
 * Exercises RootServiceProvider lookup. Containers created later answer first, inactive containers
 * are skipped, and removed ones no longer answer. Named registrations are kept apart from the
 * unnamed one, and a callback registration is built only once, on first request.
 */
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class ServiceProviderTests
    {
        [Fact]
        public void NewestActiveContainerWins()
        {
            RootServiceProvider provider = new RootServiceProvider();
            IServiceContainer older = provider.CreateContainer();
            IServiceContainer newer = provider.CreateContainer();
            Greeter first = new Greeter();
            Greeter second = new Greeter();
            older.AddService<IGreeter>(first);
            newer.AddService<IGreeter>(second);

            // Both containers hold an IGreeter; newer was created last, so its instance wins.
            Assert.Same(second, provider.GetService<IGreeter>());
            newer.Active = false;
            // Turning newer off makes the lookup fall back to older.
            Assert.Same(first, provider.GetService<IGreeter>());
            newer.Active = true;
            // Reactivating newer and then removing it still leaves only older's instance.
            provider.RemoveContainer(newer);
            Assert.Same(first, provider.GetService<IGreeter>());
            // A type that no container provides yields null rather than an exception.
            Assert.Null(provider.GetService<IUnprovidedService>());
        }

        [Fact]
        public void NamedServicesAndStartingContainers()
        {
            RootServiceProvider provider = new RootServiceProvider();
            IServiceContainer older = provider.CreateContainer();
            IServiceContainer newer = provider.CreateContainer();
            Greeter named = new Greeter();
            older.AddService<IGreeter>(named, "named");
            newer.AddService<IGreeter>(new Greeter());

            Assert.Same(named, provider.GetService<IGreeter>("named"));
            // With a starting container, the named lookup from older finds the instance but the
            // one from newer returns null, so a search from newer does not reach older's names.
            Assert.Same(named, provider.GetService<IGreeter>(older, "named"));
            Assert.Null(provider.GetService<IGreeter>(newer, "named"));
            Assert.Null(newer.GetService<IGreeter>("named"));
            Assert.NotSame(named, provider.GetService<IGreeter>(older));
            // Listings give registration names; older holds only "named", and the whole provider
            // adds "" for the unnamed registration in newer.
            Assert.Equal(new string[] { "named" }, older.ListServices<IGreeter>());
            Assert.Equal(new string[] { "named", "" }, provider.ListServices<IGreeter>());
        }

        [Fact]
        public void CallbackRunsOnceWithTheRootProvider()
        {
            RootServiceProvider provider = new RootServiceProvider();
            int calls = 0;
            provider.CreateContainer().AddService<IGreeter>(delegate(IRootServiceProvider root)
            {
                calls++;
                Assert.Same(provider, root);
                return new Greeter();
            });

            // Both requests return the same object, so the callback result is cached after its
            // single run.
            Assert.Same(provider.GetService<IGreeter>(), provider.GetService<IGreeter>());
            Assert.Equal(1, calls);
        }
    }
}
