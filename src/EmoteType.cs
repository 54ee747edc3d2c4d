/// <summary>
/// The emotes an EmoteEmitter can show over an NPC or a ghost; None shows nothing.
/// </summary>
public enum EmoteType
{
	None,
	Aaahh,
	Alert,
	AwwYis,
	EvilLaugh,
	Hmm,
	Hum,
	Laugh,
	OMG,
	Urgh,
	No,
	Woo,
	Heart,
	Correct,
	Wrong
}
