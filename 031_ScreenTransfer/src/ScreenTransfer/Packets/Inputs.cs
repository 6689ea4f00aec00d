namespace ScreenTransfer.Packets
{
    public class Inputs
    {
        const int CMD_LEN = 5;
    }
}
