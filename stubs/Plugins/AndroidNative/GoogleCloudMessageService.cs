// Stand-in for the Android native plug-in: GoogleCloudMessageService, push registration answered at once with a local device id.
using System;

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService>
{
    /// <summary>
    /// The registration id this stand-in hands out (there is no push service here).
    /// </summary>
    public const string LocalRegistrationId = "local-device";

    public static event Action<GP_GCM_RegistrationResult> ActionCMDRegistrationResult;

    public void Init()
    {
    }

    /// <summary>
    /// Answers at once through ActionCMDRegistrationResult with LocalRegistrationId.
    /// </summary>
    public void RgisterDevice()
    {
        Action<GP_GCM_RegistrationResult> handler = ActionCMDRegistrationResult;
        if (handler != null)
        {
            handler(new GP_GCM_RegistrationResult(LocalRegistrationId));
        }
    }
}
