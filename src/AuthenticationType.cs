/// <summary>
/// Authentication modes whose values combine bitwise: BIOMETRY 1, ID 2, NO_AUTH_INS 4, so 5 = 1|4.
/// </summary>
public enum AuthenticationType {
    BIOMETRY = 1,
    ID = 2,
    BIOMETRY_AND_ID = 3,
    NO_AUTH_INS = 4,
    BIOMETRY_NO_AUTH_INS = 5,
    ID_NO_AUTH_INS = 6,
    BIOMETRY_AND_ID_NO_AUTH_INS = 7,
}
