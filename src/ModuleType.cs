// CoordinateResponse_0..7 are consecutive: talker k is CoordinateResponse_0 + k.
public enum ModuleType
{
    CoordinateResponse_0,
    CoordinateResponse_1,
    CoordinateResponse_2,
    CoordinateResponse_3,
    CoordinateResponse_4,
    CoordinateResponse_5,
    CoordinateResponse_6,
    CoordinateResponse_7,
    DichoticSentences,
    Digits,
    TENoise,
    ACT
}
