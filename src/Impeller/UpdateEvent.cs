/*
 * Update event carrying no spatial data, so local-space transformation returns the same instance.
 */
namespace Impeller
{
    public sealed class UpdateEvent : ISceneEvent
    {
        public readonly double Time;

        public UpdateEvent() { }

        public ISceneEvent TransformedToLocalSpace(ref Matrix4 transform)
        {
            return this;
        }
    }
}
