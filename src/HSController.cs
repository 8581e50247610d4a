using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Score server client. Every request sends an MD5 of its parameters followed by secretKey, and the
/// server has to rebuild that exact string with the same key.
/// </summary>
public class HSController : MonoBehaviour
{
    public bool endEnvoi = false;
    public bool connectionPb = false;

    private string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the server

    public string addScoreURL = "http://scores.example/php/addscore.php?"; //be sure to add a ? to your url
    public string highscoreURL = "http://scores.example/php/display.php?";
    public string surroundingRankURL = "http://scores.example/php/surroundingRank.php?";
    public string grabRankURL = "http://scores.example/php/grabRank.php?";

    void Start()
    {   
        endEnvoi = false;
        connectionPb = false;
    }

    //PostScores 
    public IEnumerator PostScores(int table, string id_player, string name, float score, string time)
    {
        // Supply it with a string representing the players name and the players score.
        string hash = Md5Sum("scores_lvl"+table+id_player+name+score + time + secretKey);
        //Hashed
        string post_url = addScoreURL + "table=scores_lvl"+table+"&id_player=" + WWW.EscapeURL(id_player) + "&name=" + WWW.EscapeURL(name) + "&score=" + score + "&time=" + time + "&hash=" + hash;
			
        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);
        // Yielding the WWW suspends the coroutine until the request finishes.
        yield return hs_post; // Wait until the download is done

        // endEnvoi is set on both paths so waiters can stop. connectionPb marks a failure.
        if (hs_post.error != null)
        {
            print("There was an error posting the high score: " + hs_post.error);
            endEnvoi = true;
            connectionPb = true;
        }
        else
        {
            endEnvoi = true;
        }
    }

    public IEnumerator GetHighScores(int table, bool last)
    {
        // The server recomputes this hash, so the concatenation order has to match its side: table
        // name, then key.
        string hash = Md5Sum("scores_lvl"+table + secretKey);
        string get_url = highscoreURL + "table=scores_lvl"+table+"&hash=" + hash;

        WWW hs_get = new WWW(get_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            print("There was an error getting the high score: " + hs_get.error);
            GetComponent<LeaderboardController>().connectionProblem();
        }
        else if (GetComponent<LeaderboardController>().stateRank == -1)
        {
        }
    }

    public IEnumerator GetSurroundingScores(int table, string id_Player)
    {
        string hash = Md5Sum("scores_lvl"+table + id_Player + secretKey);

        string get_url = surroundingRankURL + "table=scores_lvl"+table+"&id_player=" + WWW.EscapeURL(id_Player) + "&hash=" + hash;
  
        WWW hs_get = new WWW(get_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            print("There was an error getting the surroundings scores: " + hs_get.error);
            GetComponent<LeaderboardController>().connectionProblem();
        }
    }

    public IEnumerator GetMyScore(int table, string id_Player, bool first)
    {
        string hash = Md5Sum("scores_lvl"+table + id_Player +  secretKey);

        string get_url = grabRankURL + "table=scores_lvl"+table+"&id_player=" + WWW.EscapeURL(id_Player) + "&hash=" + hash;
      
        WWW hs_get = new WWW(get_url);
        yield return hs_get;

        if (hs_get.error != null)
        {
            print("There was an error getting your score: " + hs_get.error);
            GetComponent<LeaderboardController>().connectionProblem();
        }
        else
        {
            // Stored at index table, so myResult needs more than table entries.
            GetComponent<LeaderboardController>().myResult[table] = hs_get.text;
        }
    }

    // Create a md5 sum of the string given it it.
    public string Md5Sum(string strToEncrypt)
    {
        // Hashes the UTF-8 bytes. Each byte becomes two lowercase hex digits, so 0x0a gives "0a",
        // and MD5's 16 bytes give 32 characters.
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }
}
