using UnityEngine;

// The sign-in of the development build, which has no channel SDK: login shows RegisterLoginMenu, where the player
// types a passport (or takes the +ID: one of the command line); doLogin has the center check that passport and
// reports the answer to SparkSDKManager. Charging is not available here: billing always answers unpaid.
public class ValnetorSDK : SparkSDK
{
    public override string channelID
    {
        get { return "valnetor"; }
    }

    public override void init()
    {
    }

    // no exit dialog of its own: the game asks whether to quit
    public override void release()
    {
        promptExitCallback();
    }

    public override void login()
    {
        SparkSingleton<UIManager>.Instance.popMenu<RegisterLoginMenu>("RegisterLoginMenu");
    }

    public override void logout()
    {
        logoutCallback(string.Empty);
    }

    // The order goes to billing (the center's "sdk"), which does not take the payment: unpaid.
    public override void charge(string goodType)
    {
        StartCoroutine(getOrderData(goodType, order => chargeCallback(false, "当前版本不支持充值")));
    }

    // The center answers the session token (a GUID) for an accepted passport, else its refusal message.
    public void doLogin(string passport)
    {
        StartCoroutine(checkLoginWithServer(passport, string.Empty, result =>
        {
            loginCallback(result.Success, passport, result.Message);
        }));
    }
}
