/*
 * Drives two child particle systems for dust: a circle burst and a directional burst. Awake caches
 * each system's prefab speed, size and lifetime so that emit calls passing -1 restore them after
 * an earlier call changed them. Emits move the whole object when given a position, and once
 * Initialize sets a parent, LateUpdate keeps the object on that parent's position every frame.
 */
using UnityEngine;

public class DustEmitter : MonoBehaviour {
	
	Transform parentTransform;
	ParticleSystem dustCircleEmitter;
	ParticleSystem dustDirBurstEmitter;
	
	float directionalEmitterOriginalSpeed;
	float circleEmitterOriginalSpeed;
	
	float directionalEmitterOriginalSize;
	float circleEmitterOriginalSize;
	
	float directionEmitterOriginalLife;
	
	ParticleSystem.ShapeModule circleShapeModule;

    static GameObject prefab;

    public static GameObject Prefab {
        get {
            if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Effects/DustEmitter.prefab");
            }

            return prefab;
        }
    }

	void Awake(){
		// Both children must exist under these exact names, or Find returns null and the
		// GetComponent call throws.
		dustCircleEmitter = transform.Find("DustCircleEmitter").GetComponent<ParticleSystem>();
		dustDirBurstEmitter = transform.Find("DustDirectionalBurstEmitter").GetComponent<ParticleSystem>();
		
		directionalEmitterOriginalSpeed = dustDirBurstEmitter.startSpeed;
		circleEmitterOriginalSpeed = dustCircleEmitter.startSpeed;

		directionalEmitterOriginalSize = dustDirBurstEmitter.startSize;
		directionEmitterOriginalLife = dustDirBurstEmitter.startLifetime;
		circleEmitterOriginalSize = dustCircleEmitter.startSize;
		circleShapeModule = dustCircleEmitter.shape;
	}

	/// <summary>
	/// A null argument leaves any earlier parent in place rather than clearing it.
	/// </summary>
	public void Initialize(Transform parentTrans = null){
		if(parentTrans != null){
			parentTransform = parentTrans;
		}
	}

	public void EmitCircle(int particleCount = 40, float scale = 1, float startSpeed = -1, float startSize = -1, Vector3? emitPosition = null, Vector3? emitterRotation = null){
		if(emitPosition != null){
			transform.position = (Vector3) emitPosition;
		}
		
		// The scale argument becomes the circle shape's radius, so scale 2 spreads particles over
		// twice the radius that the default scale of 1 gives.
		circleShapeModule.radius = scale;
		// -1 is the sentinel for the cached value; any other number, including 0, is applied as
		// given and stays until a later call changes it.
		dustCircleEmitter.startSpeed = (startSpeed == -1 ? circleEmitterOriginalSpeed : startSpeed);
		dustCircleEmitter.startSize = (startSize == -1 ? circleEmitterOriginalSize : startSize);

		if(emitterRotation != null){
			dustCircleEmitter.transform.localEulerAngles = (Vector3) emitterRotation;
		}

		dustCircleEmitter.Emit(particleCount);
	}

	void LateUpdate(){
		if(parentTransform != null){
			transform.position = parentTransform.position;
		}
	}
	
	public void EmitDirBurst(int particleCount = 10, float targetAngle= 0, float startSpeed = -1, float startSize = -1, float startLife = -1, Vector3? emitPosition = null){
		if(emitPosition != null){
			transform.position = (Vector3) emitPosition;
		}
		// Rotation about x is 270 plus targetAngle; with targetAngle 0 the system sits at (270,
		// 270, 0), and each degree of targetAngle turns the burst by one degree.
		dustDirBurstEmitter.transform.localEulerAngles = new Vector3(270f + targetAngle, 270f, 0);
		dustDirBurstEmitter.startSpeed = (startSpeed == -1 ? directionalEmitterOriginalSpeed : startSpeed);
		dustDirBurstEmitter.startSize = (startSize == -1 ? directionalEmitterOriginalSize : startSize);
		dustDirBurstEmitter.startLifetime = (startLife == -1 ? directionEmitterOriginalLife : startLife);
		dustDirBurstEmitter.Emit(particleCount);
	}

	/// <summary>
	/// Stop halts further emission; particles already spawned by Emit live out their lifetime.
	/// </summary>
	public void StopEmissions(){
		dustCircleEmitter.Stop();
		dustDirBurstEmitter.Stop();
	}
}
