/*
 * Contract for objects that rescale themselves when given a new scale factor.
 */
namespace RaldaVio.Common.Transform
{
	public interface IScaleObject
    {
        void ChangeScale(float newScaleFactor);
    }
}
