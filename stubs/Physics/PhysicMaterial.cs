// Stand-in for UnityEngine.PhysicMaterial (Unity engine): a named surface asset; no friction model.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }

        public PhysicMaterial(string name)
        {
            this.name = name;
        }
    }
}
