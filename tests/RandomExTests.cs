/*
 * Checks that RandomEx gives a fixed sequence per seed, that the shared instance takes its seed
 * from the RandomExSettings configuration section, and that every draw overload stays in its
 * range.
 */
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class RandomExTests
    {
        [Fact]
        public void OneSeedGivesOneSequence()
        {
            RandomEx first = new RandomEx(1234);
            RandomEx second = new RandomEx(1234);

            for (int i = 0; i < 20; i++)
            {
                Assert.Equal(first.GetInt32(), second.GetInt32());
            }
            // Seeds 1 and 2 must already differ on their first draw.
            Assert.NotEqual(new RandomEx(1).GetInt32(), new RandomEx(2).GetInt32());
        }

        [Fact]
        public void InstanceTakesTheConfiguredSeed()
        {
            IceFX.Initialize(FrameworkFixture.WriteConfiguration(FrameworkFixture.NewFolder(),
                "<RandomExSettings><Setting Name='Seed' Value='777'/></RandomExSettings>"));

            Assert.Equal(777, RandomEx.Instance.Seed);
            // Equality holds only while this is the first draw from the instance after Initialize,
            // since it is compared with a fresh RandomEx(777).
            Assert.Equal(new RandomEx(777).GetInt32(100), RandomEx.Instance.GetInt32(100));
        }

        [Fact]
        public void DrawsStayInTheirRanges()
        {
            RandomEx random = new RandomEx(99);

            for (int i = 0; i < 1000; i++)
            {
                // Upper bounds are exclusive for GetInt32(10) and GetInt32(5, 8), giving 0..9 and
                // 5..7.
                Assert.InRange(random.GetInt32(10), 0, 9);
                Assert.InRange(random.GetInt32(5, 8), 5, 7);
                // GetInt32Inclusive includes its bound, so 3 itself may come out.
                Assert.InRange(random.GetInt32Inclusive(3), 0, 3);
                double value = random.GetDouble(2.5);
                // GetDouble(2.5) must stay within [0, 2.5).
                Assert.True(value >= 0 && value < 2.5);
            }
        }
    }
}
