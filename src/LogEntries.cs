/*
 * Records combat events for the battle log as compact entries that can be saved, reloaded and
 * turned back into display text. Each entry identifies a character only by faction plus an
 * integer, which is a hero's position or an enemy's Kind, and the live objects are looked up again
 * only when text is produced. StunLogEntry notes a stunned character; ActionLogEntry notes who
 * used which item, skill or attack, plus one state record per affected target. Every entry is
 * built either from live combat data or from an EncryptedBinaryReader. WriteTo emits the entry
 * type and then the same fields in the order the reader constructor consumes them.
 */
using Extensions;
using System.Collections.Generic;
using UnityEngine;

public class StunLogEntry : LogEntry
{
	public StunLogEntry( Character _SourceCharacter )
	{
		entryType = LogScreen.eEntryTypes.eEntryStunned;
		character = _SourceCharacter.GetFaction();
		// Factions other than Player and Enemy leave order unset here.
		switch( character )
		{
		case Character.Faction.Player:
			CharacterHero heroChar = ( CharacterHero )_SourceCharacter;
			order = heroChar.Position;
			break;
		case Character.Faction.Enemy:
			CharacterEnemy enemyChar = ( CharacterEnemy )_SourceCharacter;
			order = ( int )enemyChar.Kind;
			break;
		}
	}
	
	/// <summary>
	/// Reads fields in the order WriteTo writes them after the entry type; the entry type is not
	/// read here, so the stream must already be positioned past it.
	/// </summary>
	public StunLogEntry( EncryptedBinaryReader _Reader )
	{
		entryType = LogScreen.eEntryTypes.eEntryStunned;
		character = _Reader.ReadEnum<Character.Faction>();
		order = _Reader.ReadInt();
	}
	
	/// <summary>
	/// This write order must match the reader constructor, otherwise the fields read after the
	/// first mismatch are misaligned.
	/// </summary>
	public override void WriteTo( EncryptedFileWriter _Writer )
	{
		_Writer.Write( entryType );
		_Writer.Write( character );
		_Writer.Write( order );
	}
	
	public override void GetLines( ref List<string> _StringList )
	{
		string _OutputString = "";
		
		switch( character )
		{
		case Character.Faction.Player:
			// order is resolved at display time, not at record time: as a position in the current
			// screen's heroes, or as an enemy Kind value cast to MonsterDatabase.MonsterId for the
			// monster lookup.
			CharacterHero heroChar = ScreenBase.Current.Heroes[ order ];
			_OutputString += heroChar.GetName();
			break;
		case Character.Faction.Enemy:
			CombatAction enemyDatablock = MonsterDatabase.GetMonster( ( MonsterDatabase.MonsterId )order );
			_OutputString += enemyDatablock.GetName();
			break;
		}
		
		// The stunned message is followed by the status accent wrapped in "|" separators and a
		// closing period.
		_OutputString += GeneralExtensions.FormatValue( this, TextKey.MessageBattleStunned ) + "|" + AccentTable.GetUpperIToThornAccent( eStatusEffects.Stunned ) + "|.";
		_StringList.Add( _OutputString );
	}
	
	/// <summary>
	/// Returns a fixed count of three.
	/// </summary>
	public override int GetLineCount()
	{
		return 3;
	}
}

public class ActionLogEntry : LogEntry
{
	/// <summary>
	/// Index of the used action: 0 or 1 for a hero's active items, 2 or 3 for skills (skill slot i
	/// is stored as i + 2), or for enemies an index into the monster's Hits list.
	/// </summary>
	private int RawSourceActionButtonIndex;
	/// <summary>
	/// Set from the context's CanSourceAct result; GetLines uses it to choose between element and
	/// damage-type text or the defensive text.
	/// </summary>
	private bool RawIsOffensiveAction;
	private eElements RawActionElementType;
	private eDamageTypes RawActionDamageType;
	/// <summary>
	/// One record per EffectResult of the batch, kept in result order; GetLines writes one line per
	/// record.
	/// </summary>
	private List<CombatantState> LogTargetEntryList;
    
    public ActionLogEntry( EffectBatch _ActionDatablock )
	{
		entryType = LogScreen.eEntryTypes.eEntryAction;
		
		character = _ActionDatablock.Context.GetSourceCharacterType();
		
		switch( character )
		{
		case Character.Faction.Player:
			// The hero whose position and slots are used is the context's last target, cast to
			// CharacterHero.
			CharacterHero heroChar = ( CharacterHero )_ActionDatablock.Context.GetLastTarget();
			order = heroChar.Position;
			ItemActive RawActiveItem = _ActionDatablock.Context.GetSourceItem();
			// Both loops scan every slot without stopping, so a later match overwrites an earlier
			// one and a skill match wins over an item match; with no match the index keeps its
			// previous value. Example: the item found in skills[1] gives 1 + 2 = 3.
			for( int i = 0; i < 2; i++ )
			{
				if( heroChar.activeItems[ i ] == RawActiveItem )
				{
					RawSourceActionButtonIndex = i;
				}
			}
			for( int i = 0; i < 2; i++ )
			{
				if( heroChar.skills[ i ] == RawActiveItem )
				{
					RawSourceActionButtonIndex = i + 2;
				}
			}
			break;
		case Character.Faction.Enemy:
			CharacterEnemy enemyChar = ( CharacterEnemy )_ActionDatablock.Context.GetLastTarget();
			order = ( int )enemyChar.Kind;
			CombatAction datablock = enemyChar.GetData();
			AttackInfo ActionDB = _ActionDatablock.Context.GetSourceEnemy();
			// Same last-match rule over the enemy's Hits list, each compared with == against the
			// context's source enemy attack.
			for( int i = 0; i < datablock.Hits.Count; i++ )
			{
				if( datablock.Hits[ i ] == ActionDB )
				{
					RawSourceActionButtonIndex = i;
				}
			}
			break;
		}
		
		RawIsOffensiveAction = _ActionDatablock.Context.CanSourceAct();
		RawActionElementType = _ActionDatablock.Context.GetElement();
		RawActionDamageType = _ActionDatablock.Context.GetDamageType();
		
		LogTargetEntryList = new List<CombatantState>();
		for( int i = 0; i < _ActionDatablock.Results.Count; i++ )
		{
			EffectResult ActionTargetIn = _ActionDatablock.Results[ i ];
			CombatantState LogTargetIn = new CombatantState();
			// GetLines uses this flag to choose the killed text.
			LogTargetIn.isKilled = ActionTargetIn.IsKilled;
			LogTargetIn.character = ActionTargetIn.Target.GetFaction();
			switch( LogTargetIn.character )
			{
			case Character.Faction.Player:
				CharacterHero heroChar = ( CharacterHero )ActionTargetIn.Target;
				LogTargetIn.slotIndex = heroChar.Position;
				break;
			case Character.Faction.Enemy:
				CharacterEnemy enemyChar = ( CharacterEnemy )ActionTargetIn.Target;
				LogTargetIn.slotIndex = ( int )enemyChar.Kind;
				break;
			}
			// A target has an outcome whenever its display mode is not NoDisplay; outcomeMode is
			// filled only then, and value and element relation only on Success.
			LogTargetIn.hasOutcome = ( ActionTargetIn.DisplayMode != EffectResult.eNumberDisplayModes.NoDisplay );
			if( LogTargetIn.hasOutcome )
			{
				LogTargetIn.outcomeMode = ActionTargetIn.Outcome;
				if( LogTargetIn.outcomeMode == EffectResult.eOutcomeModes.Success )
				{
					LogTargetIn.outcomeValue = ActionTargetIn.Value;
					LogTargetIn.elementRelation = ActionTargetIn.Relation;
				}
			}
			
			// Granted statuses go to positiveEffects and removed statuses to negativeEffects;
			// GetLines labels them with the inflicted and immune texts respectively.
			LogTargetIn.positiveEffects = ActionTargetIn.GrantedStatuses;
			LogTargetIn.negativeEffects = ActionTargetIn.RemovedStatuses;
			
			LogTargetEntryList.Add( LogTargetIn );
		}
	}

    public ActionLogEntry( EncryptedBinaryReader _Reader )
	{
		entryType = LogScreen.eEntryTypes.eEntryAction;
		character = _Reader.ReadEnum<Character.Faction>();
		order = _Reader.ReadInt();
		RawSourceActionButtonIndex = _Reader.ReadInt();
		RawIsOffensiveAction = _Reader.ReadBool();
		RawActionElementType = _Reader.ReadEnum<eElements>();
		RawActionDamageType = _Reader.ReadEnum<eDamageTypes>();
		
		// The stored count drives the loop, so zero yields an empty target list; each
		// CombatantState reads its own fields from the stream.
		int Count = _Reader.ReadInt();
		LogTargetEntryList = new List<CombatantState>();
		for( int i = 0; i < Count; i++ )
		{
			CombatantState LogTargetIn = new CombatantState( _Reader );
			LogTargetEntryList.Add( LogTargetIn );
		}
	}

	public override void WriteTo( EncryptedFileWriter _Writer )
	{
		_Writer.Write( entryType );
		_Writer.Write( character );
		_Writer.Write( order );
		_Writer.Write( RawSourceActionButtonIndex );
		_Writer.Write ( RawIsOffensiveAction );
		_Writer.Write( RawActionElementType );
		_Writer.Write( RawActionDamageType );
		// The count is written before the targets so the reader knows how many CombatantState
		// records follow.
		_Writer.Write ( LogTargetEntryList.Count );
		foreach( CombatantState LogTargetIn in LogTargetEntryList )
		{
			LogTargetIn.WriteState( _Writer );
		}
	}

	public override void GetLines( ref List<string> _StringList )
	{
		string _OutputString = "";
		
		switch( character )
		{
		case Character.Faction.Player:
			CharacterHero heroChar = ScreenBase.Current.Heroes[ order ];
			_OutputString += heroChar.GetName();
			_OutputString += " " + GeneralExtensions.FormatValue( this, TextKey.Logscreen_Used ) + " ";
			// Indices below 2 select an active item; higher ones subtract 2 to reach the skill
			// slot, so 3 reads skills[1].
			if( RawSourceActionButtonIndex < 2 )
				_OutputString += heroChar.activeItems[ RawSourceActionButtonIndex ].GetName();
			else
				_OutputString += heroChar.skills[ RawSourceActionButtonIndex - 2 ].GetName();
			_OutputString += ": ";
			break;
		case Character.Faction.Enemy:
			CombatAction enemyDatablock = MonsterDatabase.GetMonster( ( MonsterDatabase.MonsterId )order );
			_OutputString += enemyDatablock.GetName();
			_OutputString += " " + GeneralExtensions.FormatValue( this, TextKey.Logscreen_Used ) + " ";
			_OutputString += enemyDatablock.Hits[ RawSourceActionButtonIndex ].GetName();
			_OutputString += ": ";
			break;
		}
		
		// Offensive actions show the element accent and then the damage-type text; damage types
		// other than Physical and Magical add nothing after the element.
		if( RawIsOffensiveAction == true )
		{
			_OutputString += AccentTable.GetUpperAAccent( RawActionElementType ) + " ";
			switch( RawActionDamageType )
			{
			case eDamageTypes.Physical:
				_OutputString += GeneralExtensions.FormatValue( this, TextKey.Logscreen_TypePhysical );
				break;
			case eDamageTypes.Magical:
				_OutputString += GeneralExtensions.FormatValue( this, TextKey.Logscreen_TypeMagical );
				break;
			}
		}
		else
		{
			_OutputString += GeneralExtensions.FormatValue( this, TextKey.Logscreen_TypeDefensive );
		}
		
		_StringList.Add( _OutputString );
		
		foreach( CombatantState LogTargetIn in LogTargetEntryList )
		{
			_OutputString = "";
			// A killed target gets the killed text in place of the tree indent, so both branches
			// line up before the "> " marker.
			if( LogTargetIn.isKilled == true )
			{
				_OutputString += GeneralExtensions.FormatValue( this, TextKey.LogTargetWasKilled );
			}
			else
			{
				_OutputString += LogEntry.TreeIndent;
			}
			
			_OutputString += "> ";
			
			switch( LogTargetIn.character )
			{
			case Character.Faction.Player:
				CharacterHero heroChar = ScreenBase.Current.Heroes[ LogTargetIn.slotIndex ];
				_OutputString += heroChar.GetName();
				break;
			case Character.Faction.Enemy:
				CombatAction enemyDatablock = MonsterDatabase.GetMonster( ( MonsterDatabase.MonsterId )LogTargetIn.slotIndex );
				_OutputString += enemyDatablock.GetName();
				break;
			}
			
			_OutputString += " ";
			
			// Targets without an outcome skip straight to status effects, so their line holds only
			// the prefix, marker, name and any statuses.
			if( LogTargetIn.hasOutcome == true )
			{
				if( LogTargetIn.outcomeMode != EffectResult.eOutcomeModes.Success )
				{
					_OutputString += GeneralExtensions.FormatValue( this, TextKey.ActionFailed ) + " ";
				}
				else
				{
					// The stored value is negated before signing, so an outcomeValue of 25 is
					// formatted from -25; relations other than Strong, Weak and Absorb add no
					// text.
					_OutputString += Globals.FormatSigned( -LogTargetIn.outcomeValue ) + " HP ";
					switch( LogTargetIn.elementRelation )
					{
					case eElementRelations.Strong:
						_OutputString += GeneralExtensions.FormatValue( this, TextKey.ElementRelation_Strong ) + " ";
						break;
					case eElementRelations.Weak:
						_OutputString += GeneralExtensions.FormatValue( this, TextKey.ElementRelation_Weak ) + " ";
						break;
					case eElementRelations.Absorb:
						_OutputString += GeneralExtensions.FormatValue( this, TextKey.ElementRelation_Absorbed ) + " ";
						break;
					}
				}
			}
			
			// Each status list is emitted only when not empty, with one accent per status, each
			// followed by a space.
			if( GeneralExtensions.IsEmpty( LogTargetIn.positiveEffects ) == false )
			{
				_OutputString += GeneralExtensions.FormatValue( this, TextKey.Logscreen_StatusInflicted ) + " ";
				foreach( eStatusEffects StatusEffect in LogTargetIn.positiveEffects )
				{
					_OutputString += AccentTable.GetUpperIToThornAccent( StatusEffect ) + " ";
				}
			}
			
			if( GeneralExtensions.IsEmpty( LogTargetIn.negativeEffects ) == false )
			{
				_OutputString += GeneralExtensions.FormatValue( this, TextKey.Logscreen_StatusImmune ) + " ";
				foreach( eStatusEffects StatusEffect in LogTargetIn.negativeEffects )
				{
					_OutputString += AccentTable.GetUpperIToThornAccent( StatusEffect ) + " ";
				}
			}
			
			_StringList.Add( _OutputString );
		}
	}

	/// <summary>
	/// Three plus one per target record, so two targets give 5.
	/// </summary>
	public override int GetLineCount()
	{
		return ( 3 + LogTargetEntryList.Count );
	}
}
