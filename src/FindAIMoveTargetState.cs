/*
 * Picks the nearest goal for an AI-driven character and walks it there, ending when the move
 * completes or the goal stops being valid. On the master side, Init runs four finders in a fixed
 * order that share one running minimum distance, so a later finder replaces the choice only when
 * its candidate is strictly closer. The chosen position is written into initParam, so slave copies
 * replay the same destination without searching. PreAction keeps the state alive only while the
 * chosen target data still validates. Each target kind reuses one preallocated data object.
 */
using System.Collections.Generic;
using UnityEngine;
using FSMDefinition;

public class FindAIMoveTargetState : CharacterBaseState
{
    #region Params

    /// <summary>
    /// Set by the move callback and cleared on every Init; once true, PreAction returns false on
    /// the master and the state finishes.
    /// </summary>
    private bool targetReached;

    /// <summary>
    /// Points at whichever per-kind data object the last winning finder filled in, or null when no
    /// finder found a candidate.
    /// </summary>
    private MoveTargetData targetData;
    private Vector3 targetPos;

    /// <summary>
    /// One instance per target kind, reused on every entry, so the search allocates nothing; their
    /// fields keep stale values until a finder overwrites them.
    /// </summary>
    private MonsterSpawnerTargetData monSpaData = new MonsterSpawnerTargetData();
    private TreasureBoxTargetData treBoxData = new TreasureBoxTargetData();
    private OrePointTargetData orePoiData = new OrePointTargetData();
    private FlagTargetData flagData = new FlagTargetData();

    #endregion


    #region States

    protected override void Init(AIBehavior.AIBehaviors fsm, InitParam param)
    {
        base.Init(fsm, param);

        targetReached = false;

        // Slaves never search and never fill targetData; they take the destination the master
        // stored in initParam.
        if (syncAgent.isSlave)
        {
            targetPos = initParam.vec3Param;
        }
        else
        {
            SetupTarget();

            // With no target, the destination falls back to the world origin, but PreAction then
            // ends the state at once because targetData is null.
            targetPos = targetData != null ? targetData.target.position : Vector3.zero;
            initParam.vec3Param = targetPos;
        }
    }

    private void SetupTarget()
    {
        targetData = null;

        if (!Singleton<BattleManager>.Instance.battle)
            return;

        if (fightableCharacter == null)
            return;

        // Passed by ref through all four finders, so order matters. Example: spawner at 10, box at
        // 6, ore at 8: the spawner sets 10, the box lowers it to 6, the ore (8 is not below 6) is
        // skipped, and the flag wins only if it is under 6. On a tie the earlier finder keeps the
        // target.
        float minDis = float.MaxValue;

        FindMonsterSpawner(ref minDis);
        FindTreasureBox(ref minDis);
        FindOrePoint(ref minDis);
        FindFlag(ref minDis);
    }

    protected override void StateEnded(AIBehavior.AIBehaviors fsm)
    {
        // Stops the agent on both the end and the finish paths, so an interrupted move never keeps
        // running after the state is left.
        moveAgent.Stop();

        base.StateEnded(fsm);
    }

    protected override void OnStateFinished(AIBehavior.AIBehaviors fsm)
    {
        base.OnStateFinished(fsm);

        moveAgent.Stop();  // stop move
    }

    protected override bool PreAction(AIBehavior.AIBehaviors fsm)
    {
        if (!base.PreAction(fsm))
            return false;

        // salve sync
        if (syncAgent.isSlave)
            return true;

        // Rechecked every tick on the master, so a target that is opened, dug, killed or becomes
        // uncapturable ends the move early.
        if (fightableCharacter == null || targetData == null || !targetData.IsValid(fightableCharacter))
            return false;

        return !targetReached;
    }

    protected override void DoAction(AIBehavior.AIBehaviors fsm)
    {
        base.DoAction(fsm);

        // The speed is read from GetRealTimeSpeed on every action tick.
        moveAgent.MoveTo(targetPos, GetRealTimeSpeed(), rotationSpeed, OnMoveToCompleted);
    }

    private void OnMoveToCompleted(bool reached)
    {
        // The reached flag is ignored, so any completion, reached or not, finishes the state.
        targetReached = true;
    }

    #endregion


    #region Find Targets

    public void FindMonsterSpawner(ref float minDis)
    {
        if(Singleton<BattleManager>.Instance.disableSpawnerFinding)
            return;

        List<MonsterSpawner> monSpas = Singleton<BattleManager>.Instance.battle.monsterSpawners;
        MonsterSpawner target = null;

        for (int i = 0, size = monSpas.Count; i < size; ++i)
        {
            MonsterSpawner monSpa = monSpas[i];
            
            if (monSpa == null || !monSpa.gameObject.activeSelf ||
                monSpa.IsAllDead() || monSpa.IsAllIgnoreAttackDetection())
                continue;
            
            // Spawners whose monsters share the character's team are skipped; a character with the
            // Invalid team never matches, so for it every spawner qualifies.
            if (fightableCharacter.characterTeam != CharacterTeam.Invalid &&
                fightableCharacter.characterTeam == monSpa.monsterTeam)
            {
                continue;
            }

            float dis = Vector3.Distance(fightableCharacter.transform.position, monSpa.transform.position);

            if (dis < minDis)
            {
                minDis = dis;
                target = monSpa;
            }
        }

        if (target)
        {
            targetData = monSpaData;
            monSpaData.target = target.transform;
            monSpaData.spawner = target;
            monSpaData.targetMon = null;

            // Once spawning is complete and monsters are alive, the goal becomes one random living
            // monster. minDis is reset to that monster's distance, which can be larger or smaller
            // than the spawner's, and this changes what the later finders must beat.
            if (target.IsSpawnCompleted() && target.aliveMonsters.Count > 0)
            {
                monSpaData.targetMon = target.aliveMonsters[Random.Range(0, target.aliveMonsters.Count)].GetCharacter();
                monSpaData.target = monSpaData.targetMon.transform;

                minDis = Vector3.Distance(fightableCharacter.transform.position, monSpaData.target.position);
            }
        }
    }

    public void FindTreasureBox(ref float minDis)
    {
        if (fightableCharacter != CharacterManager.selfPlayer)   // 仅本地玩家可用
            return;

        List<TreasureBox> tbs = Singleton<BattleManager>.Instance.battle.treasureBoxes;
        TreasureBox target = null;

        for (int i = 0, size = tbs.Count; i < size; ++i)
        {
            TreasureBox tb = tbs[i];

            // Opened boxes are dropped first, then boxes the player holds no key for.
            if (tb == null || !tb.gameObject.activeSelf || tb.isOpened)
                continue;

            //如用密匙打开,则需要匹配才检查距离
            if (!RewardManager.HasKeyForTreasureBox(tb.treasureBoxID))
                continue;
            
            float dis = Vector3.Distance(fightableCharacter.transform.position, tb.transform.position);

            if (dis < minDis)
            {
                minDis = dis;
                target = tb;
            }
        }

        if (target)
        {
            targetData = treBoxData;
            treBoxData.target = target.transform;
            treBoxData.treasureBox = target;
        }
    }

    public void FindOrePoint(ref float minDis)
    {
        if (fightableCharacter != CharacterManager.selfPlayer)   // 仅本地玩家可用
            return;

        List<OrePoint> ops = Singleton<BattleManager>.Instance.battle.orePoints;
        OrePoint target = null;

        for (int i = 0, size = ops.Count; i < size; ++i)
        {
            OrePoint op = ops[i];

            // Ore points that are already dug are never candidates.
            if (op == null || !op.gameObject.activeSelf || op.isDigged)
                continue;

            float dis = Vector3.Distance(fightableCharacter.transform.position, op.transform.position);

            if (dis < minDis)
            {
                minDis = dis;
                target = op;
            }
        }

        if (target)
        {
            targetData = orePoiData;
            orePoiData.target = target.transform;
            orePoiData.orePoint = target;
        }
    }

    public void FindFlag(ref float minDis)
    {
        List<Flag> flags = Singleton<BattleManager>.Instance.battle.flags;
        Flag target = null;

        for (int i = 0, size = flags.Count; i < size; ++i)
        {
            Flag op = flags[i];

            // Flags the character's team cannot capture are skipped; FlagTargetData.IsValid
            // repeats the same test every tick.
            if (op == null || !op.gameObject.activeSelf || !op.CheckCanCapture(fightableCharacter.characterTeam))
                continue;

            float dis = Vector3.Distance(fightableCharacter.transform.position, op.transform.position);

            if (dis < minDis)
            {
                minDis = dis;
                target = op;
            }
        }

        if (target)
        {
            targetData = flagData;
            flagData.target = target.transform;
            flagData.flag = target;
        }
    }

    #endregion


    #region Target data

    /// <summary>
    /// Base check: only that the target transform still exists. Subclasses add per-kind checks, and
    /// only the flag check uses the character argument.
    /// </summary>
    public class MoveTargetData
    {
        public Transform target;

        public virtual bool IsValid(FightableCharacter cha)
        {
            return target != null;
        }
    }

    public class MonsterSpawnerTargetData : MoveTargetData
    {
        public MonsterSpawner spawner;
        public FightableCharacter targetMon;

        public override bool IsValid(FightableCharacter cha)
        {
            if (!base.IsValid(cha))
                return false;

            if (!spawner || !spawner.gameObject.activeSelf || spawner.IsAllDead())
                return false;

            // Fails only when a specific monster was picked and has died; with targetMon null,
            // only the spawner's own state matters.
            if (targetMon && targetMon.isDead)
                return false;

            return true;
        }
    }

    public class TreasureBoxTargetData : MoveTargetData
    {
        public TreasureBox treasureBox;

        public override bool IsValid(FightableCharacter cha)
        {
            if (!base.IsValid(cha))
                return false;

            if (!treasureBox || treasureBox.isOpened)
                return false;

            return true;
        }
    }

    public class OrePointTargetData : MoveTargetData
    {
        public OrePoint orePoint;

        public override bool IsValid(FightableCharacter cha)
        {
            if (!base.IsValid(cha))
                return false;

            if (!orePoint || orePoint.isDigged)
                return false;

            return true;
        }
    }

    public class FlagTargetData : MoveTargetData
    {
        public Flag flag;

        public override bool IsValid(FightableCharacter cha)
        {
            if (!base.IsValid(cha))
                return false;

            if (!flag || !flag.CheckCanCapture(cha.characterTeam))
                return false;

            return true;
        }
    }
    #endregion
}
