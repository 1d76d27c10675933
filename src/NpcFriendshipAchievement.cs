/// <summary>
/// Reads an NPC kind and a rank goal from the requirements. With kind COUNT, every qualifying NPC
/// must reach the goal. With any other kind, the check passes as soon as an entry for that NPC
/// meets the goal.
/// </summary>
public class NpcFriendshipAchievement : Achievement
{
    /// <summary>
    /// COUNT selects the all-NPCs branch; the constructor always overwrites this initial value.
    /// </summary>
    private NpcRegistry.NpcKind inspectedNPC = NpcRegistry.NpcKind.COUNT;
    private int numRequiredRank = -1;
    public NpcFriendshipAchievement(int definitionId, EncryptedBinaryReader achievementData) : base(definitionId, achievementData)
    {
        // Requirement 0 must box the enum or its underlying integer type, or the unbox throws.
        inspectedNPC = GetValue<NpcRegistry.NpcKind>(0);
        numRequiredRank = GetIntValue(1);
    }
    public override bool CheckNpcs()
    {
        if (inspectedNPC == NpcRegistry.NpcKind.COUNT)
        {
            // Goals up to the starting rank pass at once without inspecting any rank.
            if (numRequiredRank <= NpcRank.MinRank)
                return true;
            System.Collections.Generic.List<NpcRank>.Enumerator npcEnumerator = AchievementManager.GetNPCEnumerator();
            while (npcEnumerator.MoveNext())
            {
                NpcRank npcRank = npcEnumerator.Current;
                NpcProfile npcProfile = NpcRegistry.GetProfile(npcRank.GetNPCID());
                // Fails if any NPC with quests and not in the COUNT campaign ranks below the
                // goal; an empty list passes.
                if (npcProfile.HasQuests() && !npcProfile.IsInCampaign(CampaignSave.eCampaigns.COUNT) && npcRank.GetRank() < numRequiredRank)
                {
                    return false;
                }
            }
            return true;
        }
        else
        {
            System.Collections.Generic.List<NpcRank>.Enumerator rankEnumerator = AchievementManager.GetNPCEnumerator();
            while (rankEnumerator.MoveNext())
            {
                // Any single entry for the NPC at or above the goal passes; an absent NPC or a
                // lower rank falls through to false.
                if (rankEnumerator.Current.GetNPCID() == inspectedNPC && rankEnumerator.Current.GetRank() >= numRequiredRank)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
