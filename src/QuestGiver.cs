/*
 * Keeps one NPC's live quest state (a status and a chosen dungeon) on top of the static profile
 * that NpcRegistry returns for its kind. TryStartQuest runs CanStartQuest, then picks a random
 * dungeon from the current quest's list that no room in GameSession.CurrentSave already uses, and
 * sets the status to Available. MarkPending, MarkCancelled, CompleteQuest and ResetQuest then move
 * the status on. Which of the profile's quests applies is chosen by a per-NPC value kept in
 * AchievementManager. Only the kind, status and dungeon are saved, so the greeting shuffle pool
 * always starts empty.
 */
using Extensions;
using System.Collections.Generic;

public class QuestGiver
{
    public NpcRegistry.NpcKind NpcType;
    private NPC.QuestStatus m_eState;
    private DungeonRegistry.eDungeons m_eDungeon;
    private List<int> m_GreetingPool;

    public QuestGiver(NpcRegistry.NpcKind _Name)
    {
        NpcType = _Name;

        // COUNT is the marker for no dungeon chosen. ResetQuest and a refused TryStartQuest also
        // set it.
        m_eDungeon = DungeonRegistry.eDungeons.COUNT;
        m_eState = NPC.QuestStatus.None;
        m_GreetingPool = new List<int>();
    }

    public QuestGiver(EncryptedBinaryReader _Packer)
    {
        NpcType = _Packer.ReadEnum<NpcRegistry.NpcKind>();
        m_eState = _Packer.ReadEnum<NPC.QuestStatus>();
        m_eDungeon = _Packer.ReadEnum<DungeonRegistry.eDungeons>();
        // The greeting pool is not saved, so after a load it refills on the first call to
        // PickDialogueLine.
        m_GreetingPool = new List<int>();
    }

    public void Serialize(EncryptedFileWriter _Packer)
    {
        _Packer.Write(NpcType);
        _Packer.Write(m_eState);
        _Packer.Write(m_eDungeon);
    }
    
    public NpcProfile GetNpcData()
    {
        return NpcRegistry.GetProfile(NpcType);
    }

    public DungeonInfo2 GetQuestData()
    {
        return GetNpcData().GetQuest(GetNpcIndex());
    }

    public string PickDialogueLine()
    {
        NpcProfile m_Data = GetNpcData();

        // An empty pool is refilled with every greeting index and shuffled, and PopLast removes
        // one index per call. Each greeting therefore appears once per cycle: with 3 greetings,
        // three calls return each index once before the next reshuffle.
        if (m_GreetingPool.IsEmpty())
        {
            for (int i = 0; i < m_Data.Greetings.Count; i++)
            {
                m_GreetingPool.Add(i);
            }
            m_GreetingPool.Shuffle();
        }

        return m_Data.Greetings[m_GreetingPool.PopLast()];
    }

    public List<string> GetDialogueLines()
    {
        if (HasQuest())
        {
            // An NPC whose profile has quests answers with the current quest's Rewards list
            // instead of its Responses.
            return GetQuestData().Rewards;
        }
        NpcProfile m_Data = GetNpcData();

        if (m_Data.Kind == NpcRegistry.NpcKind.TavernBarkeeper)
        {
            // The barkeeper walks through Responses in order using a counter shared in
            // AchievementManager. With 3 responses, index 2 is returned, the counter becomes 3 and
            // is reset to -1, and the next call clamps it back to 0, so the lines wrap around.
            AchievementManager.BarkeeperLineIndex = Globals.ClampInt(AchievementManager.BarkeeperLineIndex, 0, m_Data.Responses.Count - 1);
            List<string> m_Bios = m_Data.Responses[AchievementManager.BarkeeperLineIndex];
            AchievementManager.BarkeeperLineIndex++;
            if (AchievementManager.BarkeeperLineIndex >= m_Data.Responses.Count)
            {
                AchievementManager.BarkeeperLineIndex = -1;
            }
            return m_Bios;
        }

        // Every other NPC gets one response set chosen at random.
        return m_Data.Responses.PickRandom();
    }

    public bool HasDialogueText()
    {
        return GetNpcData().Place != string.Empty;
    }

    public bool IsQuestTextMissing()
    {
        // True when the NPC has a quest but its profile's Place is empty. CompleteQuest uses this
        // to decide whether to promote the NPC's rank.
        return HasQuest() && !HasDialogueText();
    }

    public int GetNpcIndex()
    {
        // Returns the same AchievementManager value as GetStoredNpcLevel. GetQuestData uses it as
        // the index of the profile's quest.
        return AchievementManager.GetNpcValue(NpcType);
    }

    public int GetStoredNpcLevel()
    {
        return AchievementManager.GetNpcValue(NpcType);
    }

    public bool HasNoDialogueText()
    {
        return GetNpcData().Place == string.Empty;
    }

    /// <summary>
    /// Returns the profile's HasQuests result.
    /// </summary>
    public bool HasQuest()
    {
        return GetNpcData().HasQuests();
    }

    public NPC.QuestStatus GetNpcState()
    {
        return m_eState;
    }

    public DungeonRegistry.eDungeons GetQuestDungeon()
    {
        return m_eDungeon;
    }

    /// <summary>
    /// Keeps each quest dungeon that is not the excluded one and is not used by any room in the
    /// current save. The default COUNT excludes no real dungeon. Example: dungeons A, B and C, with
    /// a room already on B and A excluded, gives [C].
    /// </summary>
    public List<DungeonRegistry.eDungeons> GetAvailableDungeons(DungeonRegistry.eDungeons _eDungeonToRemove = DungeonRegistry.eDungeons.COUNT)
    {
        DungeonInfo2 m_Pool = GetQuestData();
        List<DungeonRegistry.eDungeons> m_Possible = new List<DungeonRegistry.eDungeons>();
        for (int i = 0; i < m_Pool.Dungeons.Count; i++)
        {
            if (m_Pool.Dungeons[i] != _eDungeonToRemove)
            {
                bool m_Found = true;
                for (int j = 0, cnt = GameSession.CurrentSave.Rooms.Count; j < cnt; j++)
                {
                    if (GameSession.CurrentSave.Rooms[j].Dungeon == m_Pool.Dungeons[i])
                    {
                        m_Found = false;
                        break;
                    }
                }
                if (m_Found)
                {
                    m_Possible.Add(m_Pool.Dungeons[i]);
                }
            }
        }
        return m_Possible;
    }

    public bool CanStartQuest()
    {
        // Only an NPC in the None state can start a quest. A profile without quests is refused,
        // and so is one for which IsInCampaign(COUNT) returns true.
        if (m_eState != NPC.QuestStatus.None)
        {
            return false;
        }
        NpcProfile m_pData = GetNpcData();

        if (!m_pData.HasQuests())
        {
            return false;
        }

        if (m_pData.IsInCampaign(CampaignSave.eCampaigns.COUNT))
        {
            return false;
        }

        // This check runs without the exclusion, so TryStartQuest can still fail later if the
        // excluded dungeon was the only free one.
        return !GetAvailableDungeons().IsEmpty();
    }

    public bool TryStartQuest(DungeonRegistry.eDungeons _eDungeonToRemove = DungeonRegistry.eDungeons.COUNT)
    {
        if (!CanStartQuest())
        {
            // On refusal the dungeon is cleared, but the status is left as it was.
            m_eDungeon = DungeonRegistry.eDungeons.COUNT;
            return false;
        }

        List<DungeonRegistry.eDungeons> m_Possible = GetAvailableDungeons(_eDungeonToRemove);

        // This catches the case where the excluded dungeon was the only free one; the state is
        // left unchanged.
        if (m_Possible.IsEmpty())
        {
            return false;
        }

        m_eDungeon = m_Possible.PickRandom();
        m_eState = NPC.QuestStatus.Available;

        return true;
    }

    public void AssignRandomDungeon()
    {
        // Takes the first dungeon in the quest's list and skips the room and state checks that
        // TryStartQuest makes.
        m_eDungeon = GetQuestData().Dungeons.GetFirst();
        m_eState = NPC.QuestStatus.Available;
    }

    public void MarkCancelled()
    {
        m_eState = NPC.QuestStatus.TurnIn;
    }

    public void ResetQuest()
    {
        m_eDungeon = DungeonRegistry.eDungeons.COUNT;
        m_eState = NPC.QuestStatus.None;
    }

    public void MarkPending()
    {
        m_eState = NPC.QuestStatus.InProgress;
    }

    public void CompleteQuest()
    {
        // The status is set first. The rank is promoted only when the NPC has a quest but its
        // profile's Place is empty.
        m_eState = NPC.QuestStatus.Unavailable;

        if (IsQuestTextMissing())
        {
            AchievementManager.GetNpcRank(NpcType).Promote();
        }
    }

    public void SetQuestDungeon(DungeonRegistry.eDungeons _eDungeon)
    {
        m_eDungeon = _eDungeon;
    }

}
