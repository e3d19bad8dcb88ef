/// <summary>
/// The kind of task an assessment runs; the names appear in messages and logs.
/// </summary>
public enum TaskType
{
    _4I2C,
    _3I2A,
    _4I2A,
    CRMGrid,
    CRMPipes,
    REABX,
    DSI,
    DigitSequence,
    DialTask,
    YesNo,
    OpenInterval,
    CustomSelection
}
