/// <summary>
/// MessageHandler的帧解析状态：空闲、收到起始符0xfe、收到4字节长度
/// </summary>
public enum ParseState
{
    IDLE,
    GOT_STA,
    GOT_LEN
}
