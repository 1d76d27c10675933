/*
 * Holds one combatant's state and converts it to and from an encrypted binary stream. The reading
 * constructor and WriteState must handle fields in the same order: killed flag, faction, slot, an
 * outcome block present only when hasOutcome is true, then the positive and negative effect lists,
 * each written after its count.
 */
using System.Collections.Generic;

public class CombatantState {
	public bool							isKilled;
	public Character.Faction			character;
	public int							slotIndex;
	public bool							hasOutcome;
	public EffectResult.eOutcomeModes	outcomeMode;
	public int							outcomeValue;
	public eElementRelations			elementRelation;
	public List<eStatusEffects>			positiveEffects;
	public List<eStatusEffects>			negativeEffects;



	/// <summary>
	/// Leaves both effect lists null, so they must be assigned before WriteState enumerates them.
	/// </summary>
	public CombatantState() {}
	public CombatantState(EncryptedBinaryReader theMessage) {
		isKilled = theMessage.ReadBool();
		theMessage.ReadEnum<Character.Faction>(ref character);
		theMessage.ReadInt(ref slotIndex);

		hasOutcome = theMessage.ReadBool();
		// Without an outcome, the mode, value and element relation keep their defaults and take no
		// bytes in the stream.
		if (hasOutcome) {
			theMessage.ReadEnum<EffectResult.eOutcomeModes>(ref outcomeMode);
			theMessage.ReadInt(ref outcomeValue);
			theMessage.ReadEnum<eElementRelations>(ref elementRelation);
		} // if

		{
			positiveEffects = new List<eStatusEffects>();
			// A count of zero yields an empty list rather than null.
			int loopCount = theMessage.ReadInt();
			for (int loop = 0; loop < loopCount; ++loop) {
				positiveEffects.Add(theMessage.ReadEnum<eStatusEffects>());
			} // for
		}
		{
			negativeEffects = new List<eStatusEffects>();
			int loopCount = theMessage.ReadInt();
			for (int loop = 0; loop < loopCount; ++loop) {
				negativeEffects.Add(theMessage.ReadEnum<eStatusEffects>());
			} // for
		}
	} // CombatantState(theMessage)



	public void WriteState(EncryptedFileWriter theMessage) {
		theMessage.Write(isKilled);
		theMessage.Write(character);
		theMessage.Write(slotIndex);

		theMessage.Write(hasOutcome);
		if (hasOutcome) {
			theMessage.Write(outcomeMode);
			theMessage.Write(outcomeValue);
			theMessage.Write(elementRelation);
		} // if

		theMessage.Write(positiveEffects.Count);
		foreach (eStatusEffects loopStatus in positiveEffects) {
			theMessage.Write(loopStatus);
		} // foreach
		theMessage.Write(negativeEffects.Count);
		foreach (eStatusEffects loopStatus in negativeEffects) {
			theMessage.Write(loopStatus);
		} // foreach
	} // WriteState



} // CombatantState
