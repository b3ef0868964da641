/*
 * Static math and string helpers: degree/radian conversion, 2D angles and distance between points,
 * list shuffling, bit tests, integer parsing checks, random strings, MD5 hex digests and
 * seconds-to-DateTime conversion. The methods are independent and keep no state beyond the two
 * shared vector fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public class MathUtil
{
    public static Vector3 v111 = new Vector3(1.0f, 1.0f, 1.0f);
    public static Vector3 v000 = new Vector3(0.0f, 0.0f, 0.0f);

	public static int randomInt(int start, int end)
	{
		// Unity's int overload excludes end, so randomInt(0, 3) returns 0, 1 or 2.
		return UnityEngine.Random.Range (start, end);
	}
    public static float Deg2Rad(float deg)
    {
        // Uses 3.1415926 as pi, so results differ slightly from Mathf.Deg2Rad.
        return 3.1415926f / 180f * deg;
    }

    public static float Rad2Deg(float rad)
    {
        return 180f / 3.1415926f * rad;
    }

    /// <summary>
    /// Returns the angle in degrees of b relative to a, measured clockwise from the +y axis, in the
    /// range -180 to 180; z is ignored. Axis-aligned cases return fixed values (+x is 90, -y is
    /// 180, -x is -90), and the quadrant offsets correct the atan result. For example, b-a = (1,1)
    /// gives 45 and (1,-1) gives atan(-1) = -45, plus 180, which is 135.
    /// </summary>
    public static float GetAngle(Vector3 a, Vector3 b)
    {
        b.x -= a.x;
        b.y -= a.y;
        float add = 0;

        if (b.x == 0 && b.y == 0)
        {
            return 0;
        }

        if (b.x > 0 && b.y > 0)
        {
            add = 0;
        }
        else if (b.x > 0 && b.y == 0)
        {
            return 90;
        }
        else if (b.x > 0 && b.y < 0)
        {
            add = 180;
        }
        else if (b.x == 0 && b.y < 0)
        {
            return 180;
        }
        else if (b.x < 0 && b.y < 0)
        {
            add = -180;
        }
        else if (b.x < 0 && b.y == 0)
        {
            return -90;
        }
        else if (b.x < 0 && b.y > 0)
        {
            add = 0;
        }


        return Mathf.Atan((b.x) / (b.y)) * 180 / Mathf.PI + add;
    }
    /// <summary>
    /// 
    /// </summary>
    /// <param name="X1">自己的位置x</param>
    /// <param name="Y1">自己的位置Y</param>
    /// <param name="X2">敌方的位置X</param>
    /// <param name="Y2">敌方的位置Y</param>
    /// <returns></returns>
    public static float GetAngle(float X1, float Y1, float X2, float Y2)
    {
        // Returns 0 to 360 degrees, growing clockwise from +x in a y-up frame. Examples: dx=1,
        // dy=0 gives 0; dx=0, dy=-1 gives 90; dx=1, dy=1 gives 45-90 = -45, wrapped to 315.
        // 57.2958 is degrees per radian.
        float norValue = (X2 - X1) / (Y2 - Y1);
        double angle = Mathf.Atan(norValue) * 57.2958;
        if ((Y2 - Y1) < 0)
        {
            angle -= 180f;
        }
        angle -= 90;
        if (angle < 0)
        {
            angle += 360;
        }
        return (float)angle;
    }


    public static float GetDistance(float X1, float Y1, float X2, float Y2)
    {

        return Vector2.Distance(new Vector2(X1, Y1), new Vector2(X2, Y2));

    }

	/// <summary>
	/// .net版本的打乱represent[i]列表顺序
	/// </summary>
	/// <returns>The sort.</returns>
	/// <param name="array">Array.</param>
	public static List<T> RandomSort<T>(List<T> array)
	{
		// Builds a new shuffled list by inserting each item at a random position among those
		// placed so far. The input list is not changed, and each call seeds a fresh System.Random.
		List<T> newArray=new List<T>();
		var ran = new System.Random();
		foreach (var item in array)
		{
			var id = ran.Next(newArray.Count+1);  
			newArray.Insert(id, item);  
		}
		return newArray;

	}



    /// <summary>
    /// Accepts only values that parse as int, so "1.5" and values out of int range return false.
    /// </summary>
    public static bool isNum(string a)
    {
        int i;
        if (int.TryParse(a, out i))
            return true;
        return false;
    }

    /// <summary>
    /// Returns the input position unchanged.
    /// </summary>
    public static Vector3 global_positon_to_yindao_localpostion(Vector3 global_posion)
    {
        return global_posion;
    }

    public static DateTime GetDateTimeBySeconds(double seconds)
    {
        // Formatting with a pattern made only of literal characters yields the text "1970-01-01
        // 00:00:00", which parses to that midnight. The method then adds the given seconds plus a
        // fixed 8 hours (28800 s).
        return DateTime.Parse(DateTime.Now.ToString("1970-01-01 00:00:00")).AddSeconds(seconds+3600*8);
    }





    /// <summary>
    /// Returns 1 if the given bit is set and 0 otherwise. For example, getbit(5, 0) is 1 and
    /// getbit(5, 1) is 0.
    /// </summary>
    public static int getbit(uint a, int bit) {
		return System.Convert.ToInt32 (((a & (1 << bit)) != 0));
    }
    public static int getbit(byte a, int bit)
    {
        return getbit((int)a, bit);
    }


    public static int getbit( int a,  int bit)
    {
        return System.Convert.ToInt32((a & (1 << bit)) != 0);
    }




    /// <summary>
    /// Builds a string of pwdLength characters from a 62-character alphabet, drawing 4 bytes per
    /// character from RandomNumberGenerator and reducing them modulo 62. A length of 0 or less
    /// returns an empty string.
    /// </summary>
    public static string MakeRanStr(int pwdLength)
    {
        string pwd = string.Empty;
        string dictionaries = "abcdefghijklmnopqrstuvwxyz0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        //随机字典
        RandomNumberGenerator rd = RandomNumberGenerator.Create();
        byte[] randomBytes = new byte[4];
        //实例(随机)
        int index;
        for (int i = 0; i < pwdLength; i++)
        {
            rd.GetBytes(randomBytes);
            index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)dictionaries.Length);
            //得到长度为 dictionaries.Length 类型为int 的随机数 例如：如果字典字符串长度为26,则我得到的随机数可能在0-25之间
            pwd += dictionaries[index];
            //取pwdLength个字符凑成一个随机字符串(字典中随机抽取)
        }
        return pwd;
    }
    /// <summary>
    /// Encoding.ASCII turns characters outside ASCII into '?', so strings that differ only in such
    /// characters hash the same.
    /// </summary>
    public static string Md5(string input)
    {
        // Create a new instance of the MD5CryptoServiceProvider object.
        MD5 md5Hasher = MD5.Create();

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hasher.ComputeHash(Encoding.ASCII.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "X2" gives two uppercase hex digits per byte, so the 16-byte digest becomes 32
            // characters.
            sBuilder.Append(data[i].ToString("X2"));
        }
        return sBuilder.ToString();
 
    }




}
