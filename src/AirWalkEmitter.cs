using UnityEngine;

/// <summary>
/// Sparkles on the pit tile an entity is hovering over (Effects/AirWalkEmitter.prefab). Positions are
/// tile coordinates (column, -row) of the level grid, turned into the tile's centre in the world.
/// </summary>
public class AirWalkEmitter : ParticleEffect
{
	public void EmitSingle(int? particleCount = null, Vector3? tilePosition = null)
	{
		Vector3? worldPosition = null;
		if (tilePosition.HasValue)
		{
			Vector3 origin = Entity.worldTransform != null ? Entity.worldTransform.position : Vector3.zero;
			worldPosition = origin + new Vector3(tilePosition.Value.x + 0.5f, tilePosition.Value.y - 0.5f, 0f);
		}
		Emit(particleCount, worldPosition);
	}
}
