// Stand-in for the Android native plug-in: GP_GCM_RegistrationResult, the answer to a push registration.
public class GP_GCM_RegistrationResult
{
    public GP_GCM_RegistrationResult(string registrationDeviceId)
    {
        RegistrationDeviceId = registrationDeviceId;
    }

    public string RegistrationDeviceId { get; private set; }
}
