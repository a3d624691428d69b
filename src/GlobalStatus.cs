/// <summary>
/// Holds static run state: Init sets stage 1 and builds a ten-card deck with five each of card
/// configs 1 and 2.
/// </summary>
public class GlobalStatus
{
    public static int Stage;
    public static CardData[] CardsDeck;

    public static void Init()
    {
        Stage = 1;
        var cardCfg = CsvReader.GetConfig<CardData>();
        CardsDeck = new[]{ cardCfg[1], cardCfg[1], cardCfg[1], cardCfg[1], cardCfg[1],
                           cardCfg[2], cardCfg[2], cardCfg[2], cardCfg[2], cardCfg[2], };
    }
}
