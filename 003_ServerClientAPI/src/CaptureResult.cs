/// <summary>
/// What a cleared stage brought (the "unlock_stg" event's first parameter): a new character, or a
/// character that went up again.
/// </summary>
public enum CaptureResult
{
	NewCharacter = 1,
	ReLevelUp,
}
