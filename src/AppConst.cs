/*
 * Shared constants naming the application and its asset directory.
 */
using UnityEngine;

public class AppConst
{
    public const string AppName = "EnglishABC";

    public const string AssetDir = "StreamingAssets";
}
