/*
 * Unity asset holding an effect's audio name, three lists of texture names and an isComplete flag.
 */
using UnityEngine;
using System.Collections.Generic;


public class effectasset : ScriptableObject
{
    public bool isComplete = false;
    public string audio = string.Empty;

    public List<string> parTex = new List<string>();
    public List<string> meshTex = new List<string>();
    public List<string> trailTex = new List<string>();
}
