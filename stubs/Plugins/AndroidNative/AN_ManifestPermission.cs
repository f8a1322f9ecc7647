// Stand-in for the Android native plug-in: AN_ManifestPermission, the Android permissions the code asks for.
public enum AN_ManifestPermission
{
    GET_ACCOUNTS,
    READ_EXTERNAL_STORAGE,
    WRITE_EXTERNAL_STORAGE
}
