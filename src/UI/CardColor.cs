namespace UI
{
    /// <summary>
    /// A tint for a card's changed cost, passed to Card.ChangeCostBy.
    /// </summary>
    public enum CardColor
    {
        Default,
        Red,
        Green,
        Blue
    }
}
