/*
 * Sets YunVa speech recognition language, with traditional Chinese output.
 */
using UnityEngine;
using YunvaIM;

public class yyconfig {
    public static uint yyAppID = 0;

    public static void yyLanguage()
    {
        //语言设置
        MonoSingleton<YunVaImSDK>.instance.SpeechSetLanguage(Yvimspeech_language.im_speech_zn, yvimspeech_outlanguage.im_speechout_traditional);
    }
}
