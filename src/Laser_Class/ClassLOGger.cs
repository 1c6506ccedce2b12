/*
 * Declares an empty internal class with only a parameterless constructor and no state.
 */
namespace ＱCＷApp.Laser_Class
{
    class ClassLOGger  //日志记录
    {

        public ClassLOGger()
        {
        }
    }
}
