/*
 * Chooses which enemy acts next in combat and whom its attack targets. SelectEnemyAction gets the
 * actor from PickNextEnemy, which rotates through the list using lastEnemy, then builds the target
 * list with SelectTargets. SaveTarget and LoadTarget store lastEnemy as a list index, so both need
 * the enemies in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using Extensions;
using UnityEngine;

public class EnemyTargetSelector
{
    private CharacterEnemy lastEnemy;

    public EnemyTargetSelector()
    {
        lastEnemy = null;
    }

    public void SaveTarget(EncryptedFileWriter writer,
        List<CharacterEnemy> enemies)
    {
        // IndexOf also yields -1 when the remembered enemy is no longer in the list.
        if (lastEnemy) writer.Write(enemies.IndexOf(lastEnemy));
        else
            writer.Write(-1);
    }

    public void LoadTarget(EncryptedBinaryReader reader, List<CharacterEnemy> enemies)
    {
        var num = reader.ReadInt();
        // A negative index clears the rotation, so the next pick restarts at the first enemy.
        if (num >= 0) lastEnemy = enemies[num];
        else lastEnemy = null;
    }

    public void SelectEnemyAction(List<CharacterHero> char_Heroes, List<CharacterEnemy> char_Enemies, ref CharacterEnemy enemy, ref CombatActionBase action, ref List<Character> chars)
    {
        enemy = PickNextEnemy(char_Enemies);
        // A stunned or confused enemy still uses the turn, but it gets no action and no targets.
        if (enemy.HasStatusEffect(eStatusEffects.Stunned) || enemy.HasStatusEffect(eStatusEffects.Confused))
        {
            action = null;
            chars = null;
            return;
        }

        var itemActive = enemy.NextAttack();
        action = itemActive.GetHandler();
        chars = SelectTargets(enemy, itemActive, char_Heroes, char_Enemies);
    }

    private CharacterEnemy PickNextEnemy(List<CharacterEnemy> char_Enemies)
    {
        // The highest-indexed confused enemy is returned at once, and lastEnemy is left unchanged.
        for (var i = char_Enemies.Count - 1; i >= 0; i--)
            if (char_Enemies[i].HasStatusEffect(eStatusEffects.Confused))
                return char_Enemies[i];
        CharacterEnemy characterEnemy = null;
        if (lastEnemy != null)
            for (var j = 0; j < char_Enemies.Count; j++)
                if (char_Enemies[j] == lastEnemy)
                {
                    // After the last entry, or if lastEnemy is gone, this stays null and index 0
                    // is used. With three enemies and lastEnemy at index 2, the next pick is index
                    // 0. The list must not be empty.
                    if (j + 1 < char_Enemies.Count) characterEnemy = char_Enemies[j + 1];
                    break;
                }

        if (characterEnemy == null) characterEnemy = char_Enemies[0];

        lastEnemy = characterEnemy;
        return characterEnemy;
    }

    private List<Character> SelectTargets(CharacterEnemy enemy, AttackInfo attack, List<CharacterHero> char_Heroes, List<CharacterEnemy> char_Enemies)
    {
        var list = new List<Character>();
        // This is a pool of the first one, two or three heroes. For RandomOfThree with heroes A,
        // B, C and D, the pool is A, B and C, and one of them is picked at random below.
        if (attack.Category == default(DamageCategory) || attack.Category == DamageCategory.RandomOfTwo || attack.Category == DamageCategory.RandomOfThree)
        {
            var num = 1;
            if (attack.Category == DamageCategory.RandomOfTwo) num = 2;
            if (attack.Category == DamageCategory.RandomOfThree) num = 3;

            for (var i = 0; i < char_Heroes.Count; i++)
            {
                list.Add(char_Heroes[i]);
                if (list.Count == num) break;
            }
        }

        var list2 = new List<Character>();
        // Categories without a case here return an empty list.
        switch (attack.Category)
        {
            case DamageCategory.SingleTarget or DamageCategory.RandomOfTwo or DamageCategory.RandomOfThree:
                list2.Add(GeneralExtensions.PickRandom(list));
                break;
            case DamageCategory.FrontPair:
                list2.Add(char_Heroes[0]);
                if (char_Heroes.Count > 1) list2.Add(char_Heroes[1]);
                break;
            case DamageCategory.AllHeroes:
            {
                for (var j = 0; j < char_Heroes.Count; j++) list2.Add(char_Heroes[j]);
                break;
            }
            case DamageCategory.Self:
                list2.Add(enemy);
                break;
            case DamageCategory.RandomAlly:
                list2.Add(GeneralExtensions.PickRandom(char_Enemies));
                break;
            case DamageCategory.AllAllies:
            {
                for (var k = 0; k < char_Enemies.Count; k++) list2.Add(char_Enemies[k]);
                break;
            }
        }

        return list2;
    }
}
