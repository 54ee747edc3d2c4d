/*
 * Plays the skill's animation and, once it passes animExecTime (0.3), spawns a single BoltRush
 * object at the player's hurtbox with this skill's attack info. The prefabCreated flag, reset in
 * OnEnter, limits the spawn to once per entry. ExitToSkillOrRunOrIdle is called every frame.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player
{
    // UseBoltRush
    public class UseBoltRush : SkillState
    {
        public static string staticID = "UseBoltRush";

        public GameObject prefab;
        private bool prefabCreated;

        // no variables loaded from JSON
        public UseBoltRush(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            animExecTime = 0.3f;
            cancelThreshold = 0.5f;

            // The prefab is loaded once, when the state is built, and reused for every cast.
            prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoltRush.prefab") as GameObject;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            prefabCreated = false;
        }

        public override void Update()
        {
            if (!prefabCreated && parent.anim.AnimPlayed(animExecTime))
            {
                prefabCreated = true;
                CreateBoltRush();
            }

            ExitToSkillOrRunOrIdle();
        }

        private void CreateBoltRush()
        {
            BoltRush newBR = Instantiate(prefab, parent.hurtBoxTransform.position, Quaternion.identity).GetComponent<BoltRush>();
            // Handing over the player's hurtbox transform as parentTrans links the object to the
            // player.
            newBR.parentTrans = parent.hurtBoxTransform;
            newBR.attackBox.SetAttackInfo(parent.skillCategory, skillID);
        }
    }
}
