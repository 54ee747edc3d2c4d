using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tests
{
	/// <summary>
	/// The enemy prefabs of Enemy.enemyPrefabPaths as the level generator and the exit wave read
	/// them: the enemy's component (its class, or the class its prefab is built on where the game
	/// has none of that name) with the prefab's element, a body (rigidbody, animator, health,
	/// movement, fall) and the children Entity and Enemy look up (sprite, shadow, hurt box, floor
	/// contact, hands, attack box).
	/// </summary>
	public static class RunEnemies
	{
		public const float EnemyMaxHealth = 100f;

		/// <summary>Prefab names whose class the game names otherwise.</summary>
		private static readonly Dictionary<string, Type> builtOn = new Dictionary<string, Type>
		{
			{ "BlobMini", typeof(Blob) },
			{ "SkeletonMage", typeof(Mage) },
			{ "EnemyTurret", typeof(Ghoul) },
			{ "PoisonPlant", typeof(Ghoul) },
			{ "Spider", typeof(Ghoul) },
			{ "SpikeSpider", typeof(Ghoul) },
			{ "Rat", typeof(Ghoul) },
			{ "Eagle", typeof(Dove) },
			{ "OrbRevolveFamiliar", typeof(OrbChargeFamiliar) },
			{ "OrbShootFamiliar", typeof(OrbChargeFamiliar) },
			{ "SuperKnight", typeof(Knight) },
			{ "SuperMage", typeof(Mage) },
			{ "SuperRogue", typeof(Rogue) },
			{ "SuperArcher", typeof(Archer) },
			{ "SuperLancer", typeof(Lancer) },
			{ "SuperBlob", typeof(Blob) },
			{ "SuperMovingStatue", typeof(MovingStatue) },
		};

		/// <summary>Builds the prefabs (RunHost keeps and registers them).</summary>
		public static void BuildPrefabs()
		{
			foreach (KeyValuePair<string, string> pair in Enemy.enemyPrefabPaths)
			{
				Type type;
				if (!builtOn.TryGetValue(pair.Key, out type))
				{
					type = typeof(Enemy).Assembly.GetType(pair.Key);
				}
				RunHost.Keep(pair.Value, EnemyPrefab(pair.Key, type));
			}

			// The multi-card the big ones are summoned through (the others come through an arcana card
			// from its pool).
			RunHost.Prefab("Assets/Prefabs/Effects/Cards/MultiCard.prefab", typeof(MultiCard));
			GameObject card = RunHost.Prefab("Assets/Prefabs/Effects/Cards/Card.prefab", typeof(Animator));
			PlayerHost.Node(card, "EntitySprite", typeof(SpriteRenderer));
			PlayerHost.Node(card, "ShadowSprite", typeof(SpriteRenderer));
			card.AddComponent<Card>();

			// The survival rooms (a floor's and the exit wave) and their factories.
			RunHost.Prefab("Assets/Prefabs/Environment/SurvivalRoom.prefab", typeof(BoxCollider2D), typeof(SurvivalRoom)).GetComponent<BoxCollider2D>().isTrigger = true;
			RunHost.Prefab("Assets/Prefabs/Enemies/EnemyFactory.prefab", typeof(EnemyFactory));
		}

		private static GameObject EnemyPrefab(string name, Type type)
		{
			GameObject root = AssetBundle.CreatePrefab(name);
			root.tag = "Enemy";
			root.layer = LayerMask.NameToLayer("Enemy");
			PlayerHost.Node(root, "EnemySprite", typeof(SpriteRenderer), typeof(SortSpriteLayer)).GetComponent<SpriteRenderer>().sprite = new Sprite();
			PlayerHost.Node(root, "EnemySprite/AuraEmitter", typeof(ParticleSystem));
			PlayerHost.Node(root, "EnemySprite/SpriteRenderer/AuraEmitter", typeof(ParticleSystem));
			PlayerHost.Node(root, "ShadowSprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "EnemyLeftHand");
			PlayerHost.Node(root, "EnemyRightHand");
			PlayerHost.Node(root, "TargetCircle");
			PlayerHost.Node(root, "LanceOffcenterSprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "EnemyAttackBox/LanceSprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "EnemyAttackBox/AttackSprite", typeof(SpriteRenderer));
			GameObject attackBox = PlayerHost.Node(root, "EnemyAttackBox", typeof(CircleCollider2D));
			attackBox.GetComponent<CircleCollider2D>().isTrigger = true;
			attackBox.AddComponent<Attack>();
			PlayerHost.Node(root, "TargetLine/Sprite", typeof(SpriteRenderer));
			PlayerHost.Node(root, "TargetLine/BGSprite", typeof(LineRenderer));
			PlayerHost.Node(root, "TargetLine", typeof(TargetLine));
			GameObject hurtBox = PlayerHost.Node(root, "EnemyHurtBox", typeof(CircleCollider2D));
			hurtBox.layer = LayerMask.NameToLayer("EnemyHurtBox");
			hurtBox.GetComponent<CircleCollider2D>().isTrigger = true;
			GameObject floor = PlayerHost.Node(root, "EnemyFloorContact", typeof(CircleCollider2D));
			floor.layer = LayerMask.NameToLayer("EnemyFloorContact");
			floor.GetComponent<CircleCollider2D>().radius = 0.25f;

			root.AddComponent<Rigidbody2D>().gravityScale = 0f;
			root.AddComponent<Animator>();
			Health health = root.AddComponent<Health>();
			health.healthStat = new NumVarStat(EnemyMaxHealth);
			health.armorStat = new SyncedNumVarStat(0f);
			health.defenseStat = new SyncedNumVarStat(0f);
			health.evadeStat = new SyncedNumVarStat(0f);
			root.AddComponent<Movement>();
			root.AddComponent<Fall>().ignoreFall = new BoolVarStat(false);
			Entity enemy = (Entity)root.AddComponent(type);
			enemy.element = name.StartsWith("Frost") ? ElementType.Water : name.StartsWith("Earth") ? ElementType.Earth
				: name.StartsWith("Flame") ? ElementType.Fire : ElementType.Neutral;
			return root;
		}
	}
}
