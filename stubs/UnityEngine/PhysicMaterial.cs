// Stand-in for the Unity engine's PhysicMaterial: a named physics surface with no properties used.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }
}
