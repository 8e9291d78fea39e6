// Stand-in for the Unity engine's Joint, HingeJoint and CharacterJoint with their limit and spring structs: settings only, no simulation.
namespace UnityEngine
{
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public sealed class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
        public JointSpring spring { get; set; }
        public bool useLimits { get; set; }
        public bool useSpring { get; set; }
    }

    public sealed class CharacterJoint : Joint
    {
        public Vector3 swingAxis { get; set; } = Vector3.up;
        public SoftJointLimit lowTwistLimit { get; set; }
        public SoftJointLimit highTwistLimit { get; set; }
        public SoftJointLimit swing1Limit { get; set; }
        public SoftJointLimit swing2Limit { get; set; }
    }

    public struct JointLimits
    {
        public float min;
        public float max;
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct SoftJointLimit
    {
        public float limit;
        public float spring;
        public float damper;
        public float bounciness;
    }
}
