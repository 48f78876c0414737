/*
 * Condition whose result is fixed once, in Awake. It is true only if the local player's
 * guildQuests Lua table holds an entry whose questID equals guildQuestID and whose questState
 * equals the Started state.
 */
namespace EventHandler
{
    using System;

    public class GuildQuestCondition : BaseCondition
    {
        public int guildQuestID;
        private bool hasGuildQuest;

        protected override void Awake()
        {
            base.Awake();
            LuaInterface.LuaTable table = CharacterManager.selfPlayer.playerData.luaData["guildQuests"] as LuaInterface.LuaTable;
            // When the table is absent, hasGuildQuest keeps its default of false. Quest changes
            // after Awake are never seen.
            if (table != null)
            {
                LuaInterface.LuaTable startedQuest = CommonExtern.ArrayFindIf<LuaInterface.LuaTable>(table, delegate (LuaInterface.LuaTable guildQuest) {
                    return (CommonExtern.GetInt(guildQuest, "questID") == this.guildQuestID) && (CommonExtern.GetInt(guildQuest, "questState") == Convert.ToInt32(QuestState.Started));
                });
                this.hasGuildQuest = startedQuest != null;
            }
        }

        protected override bool Evaluate()
        {
            return this.hasGuildQuest;
        }

        protected override void Init()
        {
        }
    }
}
