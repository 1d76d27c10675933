/*
 * Enemy attack action: SourceItem stays null, so the base reports Enemy.
 */
using UnityEngine;
using System.Resources;

public class EnemyCombatAction : CombatActionBase {

	public EnemyCombatAction(AttackInfo monsterAttack)
	{
		this.SourceEnemy = monsterAttack;
	}
}
