/// <summary>
/// Task kinds; each task configuration names its own through GetTaskType.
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
