using UnityEngine;

/// <summary>
/// Emits a particle burst from a configured system, for example when called from an animation
/// event.
/// </summary>
public class SpawnParticlesAnimationEvent : MonoBehaviour {

    public ParticleSystem myParticleSystem;

    public void SpawnParticles() {

        if(myParticleSystem == null) {
            Debug.LogWarning("Particle System not found");
            return;
        }

        // One burst of maxParticles particles.
        myParticleSystem.Emit(myParticleSystem.maxParticles);

    } //End function SpawnParticles

} //End class
