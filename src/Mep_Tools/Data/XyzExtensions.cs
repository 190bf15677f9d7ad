using Autodesk.Revit.DB;
namespace Mep_Tools.Data
{
    /// <summary>
    /// Each method returns a new XYZ with one coordinate replaced and the other two kept, and
    /// leaves the source point as it is. Example: (1,2,3).NewZ(5) gives (1,2,5).
    /// </summary>
    public static class XyzExtensions
    {
        /// <summary>
        /// Z值转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public static XYZ NewZ(this XYZ value, double z)
        {
            return new XYZ(value.X, value.Y, z);
        }
        /// <summary>
        /// X值转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static XYZ NewX(this XYZ value, double x)
        {
            return new XYZ(x, value.Y, value.Z);
        }
        /// <summary>
        /// Y值转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static XYZ NewY(this XYZ value, double y)
        {
            return new XYZ(value.X, y, value.Z);
        }
    }
}
