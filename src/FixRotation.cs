/*
 * While the particle system emits, sets the 3D start rotation of new particles each frame to this
 * object's world rotation plus a fixed offset, and forces world simulation space. It also runs in
 * the editor.
 */
using UnityEngine;

[AddComponentMenu("Base/Particle/FixRotation")]
[RequireComponent(typeof(ParticleSystem))]
[ExecuteInEditMode]
public class FixRotation : MonoBehaviour
{
    [Header("作者公众号“示例账号” v0.3")]

    public Vector3 rotation;

    ParticleSystem ps;

    ParticleSystem.Particle[] m_Particles;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();
    }

    void Update()
    {
        if (ps.isEmitting)
        {
            Vector3 r = this.transform.rotation.eulerAngles + rotation;
            var main = ps.main;
            main.startRotation3D = true;
            main.simulationSpace = ParticleSystemSimulationSpace.World;
            // Euler angles are in degrees but start rotation takes radians, so 90 becomes about
            // 1.571.
            main.startRotationX = new ParticleSystem.MinMaxCurve(r.x * Mathf.Deg2Rad);
            main.startRotationY = new ParticleSystem.MinMaxCurve(r.y * Mathf.Deg2Rad);
            main.startRotationZ = new ParticleSystem.MinMaxCurve(r.z * Mathf.Deg2Rad);
        }
    }
}
