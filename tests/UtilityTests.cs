/*
 * Spot-checks small helpers: a reflection Method wrapper bound to a target object, float
 * interpolation, minimum and maximum, clamping, a generic minimum over a list, and building Jet
 * OLE DB connection strings.
 */
using System.Collections.Generic;
using Sollano.Framework.Core;
using Sollano.Framework.Core.Reflection;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class UtilityTests
    {
        [Fact]
        public void MethodInvokesWithArgumentsAndReturnsTheResult()
        {
            // Binds string.IndexOf(string) to the target "hello", so Invoke passes only the
            // argument and returns the int result.
            Method<string, int> indexOf = new Method<string, int>("hello", typeof(string).GetMethod("IndexOf", new[] { typeof(string) }));

            // "ll" starts at index 2 of "hello"; a missing substring gives -1.
            Assert.Equal(2, indexOf.Invoke("ll"));
            Assert.Equal(-1, indexOf.Invoke("x"));
        }

        [Fact]
        public void NumberHelpers()
        {
            // The factor is not clamped: 0 + (10 - 0) * 1.5 = 15.
            Assert.Equal(15f, MathHelper.Lerp(0f, 10f, 1.5f));
            Assert.Equal(-2f, MathHelper.Min(new float[] { 3f, -2f, 5f }));
            Assert.Equal(5f, MathHelper.Max(new float[] { 3f, -2f, 5f }));
            // LimitFloat(value, min, max) clamps to [1, 2], so -4 becomes 1, 4 becomes 2 and 1.5
            // stays.
            Assert.Equal(1f, NumberUtil.LimitFloat(-4f, 1f, 2f));
            Assert.Equal(2f, NumberUtil.LimitFloat(4f, 1f, 2f));
            Assert.Equal(1.5f, NumberUtil.LimitFloat(1.5f, 1f, 2f));
            Assert.Equal(-3, CompareUtil<int>.Min(new List<int> { 4, -3, 8 }));
        }

        [Fact]
        public void JetConnectionStrings()
        {
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=game.mdb", JetOLEDBHelper.ConnectionString("game.mdb"));
            // A password and true add the database password and Mode=12 after the data source.
            Assert.Equal("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=game.mdb;Jet OLEDB:Database Password=pw;Mode=12",
                JetOLEDBHelper.ConnectionString("game.mdb", "pw", true));
        }
    }
}
