using Xunit;
using ＱCＷApp.Laser_Class;

namespace QCWApp.Tests
{
    public class LaserTests
    {
        [Fact]
        public void CreateCheck_SumsFourDigitWords()
        {
            var laser = new Laser();
            Assert.Equal("5AA6", laser.CreateCheck("5aa50001"));
            // A shorter tail adds its first digit only.
            Assert.Equal("5AA8", laser.CreateCheck("5aa50001" + "2F"));
            // Padded to four digits; a sum above FFFF keeps all its digits.
            Assert.Equal("0012", laser.CreateCheck("0012"));
            Assert.Equal("10001", laser.CreateCheck("FFFF0002"));
        }
    }
}
