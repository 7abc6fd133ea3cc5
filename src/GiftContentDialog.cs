/// <summary>
/// The dialog showing a gift's content; the game scene only keeps it (nothing in the game opens it).
/// </summary>
public class GiftContentDialog : Dialog
{
}
