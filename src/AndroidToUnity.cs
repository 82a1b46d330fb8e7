/*
 * Receives string messages from the platform SDK and forwards each one to a script function
 * through luahelper.callScript. Most handlers pass the message as the only argument; the three Syr
 * handlers pass none.
 */
using UnityEngine;

// 接收平台SDK的回调，并转发给脚本层
public class AndroidToUnity : MonoBehaviour
{
    /// <summary>
    /// Start and Update are empty; the component only receives callbacks.
    /// </summary>
    void Start()
    {
    }

    void Update()
    {
    }

    void LoginCallbackToUnity(string userData)
    {
        luahelper.callScript("onLoginCallbackToGame", new object[] { userData });
    }

    void FreemanLoginCallbackToUnity(string userData)
    {
        luahelper.callScript("onFreemanLoginCallbackToGame", new object[] { userData });
    }

    void BindFreeman(string userData)
    {
        luahelper.callScript("onBindFreeman", new object[] { userData });
    }

    void LoginCallbackErrorToUnity(string vErrorID)
    {
        luahelper.callScript("onLoginCallbackErrorToGame", new object[] { vErrorID });
    }

    void AccountSwitchCallbackToUnity(string userData)
    {
        luahelper.callScript("onAccountSwitchCallbackToGame", new object[] { userData });
    }

    void AccountSwitchCallbackErrorToUnity(string vErrorID)
    {
        luahelper.callScript("onAccountSwitchCallbackErrorToGame", new object[] { vErrorID });
    }

    /// <summary>
    /// Prints a debug line before forwarding.
    /// </summary>
    void getSupportPaymentFromSDK(string userData)
    {
        print("c# 获取支付方式 ----------------");
        luahelper.callScript("onGetSupportPaymentToGame", new object[] { userData });
    }

    void PayCallbackToUnity(string vMsg)
    {
        luahelper.callScript("onPayCallbackToGame", new object[] { vMsg });
    }

    void IosPayCallbackToUnity(string vMsg)
    {
        // Forwards the message, a colon and ResUpdate.IosFlag joined into a single string.
        luahelper.callScript("onIosPayCallbackToGame", new object[] { vMsg + ":" + ResUpdate.IosFlag });
    }

    /// <summary>
    /// The three Syr handlers ignore their message and call the script with an empty argument
    /// array.
    /// </summary>
    void SyrLoginToUnity(string vMsg)
    {
        luahelper.callScript("onSyrLogin", new object[0]);
    }

    void SyrSwitchAccountToUnity(string vMsg)
    {
        luahelper.callScript("onBackLoginToSwitchAccount", new object[0]);
    }

    void SyrQuitGameToUnity(string vMsg)
    {
        luahelper.callScript("onQuitGame", new object[0]);
    }
}
