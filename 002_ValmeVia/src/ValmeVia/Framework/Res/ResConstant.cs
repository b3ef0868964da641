/*
 * Holds string constants for Resources-folder paths, cache keys and audio clip names, plus short
 * codes for resource kinds. It also holds ResourceManager, a lazily created singleton that caches
 * sprites, materials, shaders and other Unity objects loaded with Resources.Load. Each cached
 * asset lives in one of four dictionaries inside a quote object that pairs it with a reference
 * count. GetNewResources picks a dictionary by a substring of the key and loads on a miss, and
 * AddNewReources stores or counts up based on the asset's runtime type. DeleteResources counts
 * down or drops one entry, and DeleteAllResources sweeps entries whose count is zero or clears
 * everything.
 */
using UnityEngine;
using UnityEngine.Events;  
using System.Collections.Generic;

namespace ValmeVia.Framework.Res
{
    /// <summary>
    /// Path constants are relative to a Resources folder and have no file extension, the form
    /// Resources.Load takes. For example, DynamicIconPath is the folder
    /// Assets/Resources/Images/DynamicPic.
    /// </summary>
    public class ResConstant
    {
        /// <summary>
        /// 图片资源（动态加载），文件夹在Assets/Resources/Images/DynamicPic
        /// </summary>
        public const string DynamicIconPath = "Images/DynamicPic/";

        public const string ParticlesPath = "Prefabs/particles/";
        public const string MaterialsPath = "Materials/Players/";

        public const string PrefabPath = "Prefabs/";

        /// <summary>
        /// Key values double as routing tags. GetNewResources checks for the substrings "sprite_"
        /// and "gameObject_", so IconKey lands in the sprite cache, and keys built on ObjKey land
        /// in the object cache.
        /// </summary>
        public const string IconKey = "sprite_icon";
        public const string ObjKey = "gameObject_";
        /// <summary>
        /// Joined at compile time: BulletPath is "Prefabs/Weapons/WeaponBullet", and TombPath below
        /// is "Prefabs/particles/tombStone".
        /// </summary>
        public const string BulletPath = PrefabPath + "Weapons/WeaponBullet";
        public const string TombPath = ParticlesPath + "tombStone";
        public const string FirePath = ParticlesPath + "fireEff";
        public const string DieParticlePath = ParticlesPath + "dieEff";
        public const string DieBottomParticlePath = ParticlesPath + "dieEffBottom";
        public const string BloodParticlePath = ParticlesPath + "newBloodEff";
        public const string HurtParticlePath = ParticlesPath + "12hurt";
        public const string BoomParticlePath = ParticlesPath + "boomEff";
        public const string ComeOutParticlePath = ParticlesPath + "enterEff";
        public const string FlikParticlePath = ParticlesPath + "flikEff";
        

        
        /// <summary>
        /// Both keys contain "sprite_", so loading them with Crit2Path and Crit3Path caches two
        /// separate sprites.
        /// </summary>
        public const string Crit2Key = "sprite_iconcrit2";
        public const string Crit3Key = "sprite_iconcrit3";

        public const string Crit2Path = DynamicIconPath + "crit2";
        public const string Crit3Path = DynamicIconPath + "crit3";

        

        /// <summary>
        /// Result images under the dynamic icon folder; for example, GameDrawPath is
        /// "Images/DynamicPic/gamedraw".
        /// </summary>
        public const string GameDrawPath = DynamicIconPath+"gamedraw";
        public const string GameFailPath =  DynamicIconPath + "gamefail";
        public const string BoxDrawPath = DynamicIconPath + "boxdraw";
        public const string BoxFailPath = DynamicIconPath + "boxfail";
        public const string FlagDrawPath = DynamicIconPath + "flagdraw";
        public const string FlagFailPath = DynamicIconPath + "flagfail";

        /// <summary>
        /// MusicPath is a folder prefix ending in a slash, while the names below are bare clip
        /// names without a folder.
        /// </summary>
        public const string MusicPath = "Music/";
        public const string Music_MainMenu = "bg_gameLobby";
        public const string Music_Fight = "bg_fight";
        public const string Audio_UI_Win = "audio_UI_win";
        public const string Audio_UI_Fail = "audio_UI_fail";
        public const string Audio_UI_LoginIn = "audio_UI_clickLoginIn";
        public const string Audio_UI_Click = "audio_UI_click";
        public const string Audio_UI_CoinAdd = "audio_UI_coinAdd";
        public const string Audio_UI_ListPopUp = "audio_UI_ListPopUp";
        public const string Audio_UI_RoleUp = "audio_UI_heroUp";
        public const string Audio_UI_FightBefore = "audio_UI_fightBeforeTurnAround";
        public const string Audio_UI_FightAfterAccount = "audio_UI_fightAfterAccount";

        public const string Audio_Role_Attack = "audio_Role_attack";
        public const string Audio_Role_WeaponFly = "audio_Role_weaponFly";


        public const string Audio_Role_Cirt = "audio_crit";
        public const string Audio_Role_Hurt = "audio_hurt";

        public const string Audio_Role_CirtB = "audio_crit_boy";
        public const string Audio_Role_CirtG = "audio_crit_girl";
        public const string Audio_Role_HurtB = "audio_hurt_boy";
        public const string Audio_Role_HurtG = "audio_hurt_girl";
        public const string Audio_Role_UpdateB = "audio_update_boy";
        public const string Audio_Role_UpdateG = "audio_update_girl";

        public const string Audio_Open_Box = "audio_open_box";
        public const string Audio_Fire = "audio_fire";

        public const string Audio_Dianju = "audio_dianju";


        /// <summary>
        /// This is a prefix: appending an id such as "1001" gives the same string as
        /// Audio_Weapon_Attack_1001.
        /// </summary>
        public const string Audio_Weapon_Attack = "audio_weapon_attack_";
        public const string Audio_Weapon_Attack_1001 = "audio_weapon_attack_1001";
        public const string Audio_Weapon_Attack_1002 = "audio_weapon_attack_1002";
        public const string Audio_Weapon_Attack_1004 = "audio_weapon_attack_1004";
        public const string Audio_Weapon_Attack_1005 = "audio_weapon_attack_1005";
        public const string Audio_Weapon_Attack_1006 = "audio_weapon_attack_1006";
        public const string Audio_Weapon_Attack_1007 = "audio_weapon_attack_1007";
        public const string Audio_Weapon_Attack_1008 = "audio_weapon_attack_1008";

        
        /// <summary>
        /// Same prefix pattern as Audio_Weapon_Attack, for ground sounds; the prefix plus "1002"
        /// equals Audio_Weapon_Ground_1002.
        /// </summary>
        public const string Audio_Weapon_Ground = "audio_weapon_ground_";

        public const string Audio_Weapon_Ground_1001 = "audio_weapon_ground_1001";
        public const string Audio_Weapon_Ground_1002 = "audio_weapon_ground_1002";
        public const string Audio_Weapon_Ground_1004 = "audio_weapon_ground_1004";
        public const string Audio_Weapon_Ground_1005 = "audio_weapon_ground_1005";
        public const string Audio_Weapon_Ground_1006 = "audio_weapon_ground_1006";
        public const string Audio_Weapon_Ground_1007 = "audio_weapon_ground_1007";
        public const string Audio_Weapon_Ground_1008 = "audio_weapon_ground_1008";



    }
    /// <summary>
    /// Resource kind codes as distinct short constants 0 through 5, so they can be compared or
    /// switched on like enum members.
    /// </summary>
    public class eResType
    {
        public const short kAssetBundle = 0;
        public const short kABAsset = 1;   // 拆出来的单个的ab资源
        public const short kABScene = 2;   // AB场景资源        
        public const short kInternal = 3;
        public const short kNetImageRes = 4;
        public const short kHotUpdateRes = 5;
    }



    #region 管理动态加载的资源
    /// <summary>
    /// Cache entry pairing a loaded sprite with its count. AddNewReources starts the count at 1 and
    /// raises it, and DeleteResources lowers it but never below 0.
    /// </summary>
    public class SpriteQuote
    {
        public int quoteCnt;
        public Sprite sp;
    }
    /// <summary>
    /// Same count-plus-asset entry as SpriteQuote, for materials.
    /// </summary>
    public class MaterialQuote
    {
        public int quoteCnt;
        public Material mt;
    }
    /// <summary>
    /// Same count-plus-asset entry as SpriteQuote, for shaders.
    /// </summary>
    public class ShaderQuote
    {
        public int quoteCnt;
        public Shader sd;
    }
    /// <summary>
    /// Count-plus-asset entry for any other UnityEngine.Object, such as a prefab loaded with the
    /// untyped Resources.Load.
    /// </summary>
    public class ObjectQuote
    {
        public int quoteCnt;
        public Object obj;
    }
    /// <summary>
    /// A plain class held in a static field rather than a component, so its caches outlive scene
    /// changes until entries are removed. Each of the four dictionaries stays null until first
    /// used.
    /// </summary>
    public class ResourceManager
    {
        static ResourceManager _instance;

        #region Get&Set

        Dictionary<string, SpriteQuote> _resourceD;
        Dictionary<string, MaterialQuote> _materialD;
        Dictionary<string, ShaderQuote> _shaderD;
        Dictionary<string, ObjectQuote> _ObjD;
        
        /// <summary>
        /// Public list filled outside this class. GetCachePlayer hands out copies and sets it back
        /// to null once it is empty.
        /// </summary>
        public List<BasePlayer> _cachePlayer;
        #endregion
        public ResourceManager()
        {
        }
        /// <summary>
        /// Created on first access and then shared by every caller.
        /// </summary>
        public static ResourceManager S
        {
            get
            {
                if (_instance == null)
                    _instance = new ResourceManager();
                return _instance;
            }
        }

        /// <summary>
        /// Returns a new array copy when the list has players. Otherwise it clears the list, sets
        /// it to null and returns null, so callers must check for null instead of an empty array.
        /// </summary>
        public BasePlayer[] GetCachePlayer()
        {
            if (_cachePlayer != null && _cachePlayer.Count>0)
            {
                return _cachePlayer.ToArray();
            }
            if (_cachePlayer != null)
                _cachePlayer.Clear();
            _cachePlayer = null;
            return null;
        }

        /// <summary>
        /// 获取资源
        /// </summary>
        /// <param name="key"></param>
        /// <param name="resPath"></param>
        /// <returns></returns>
        public object GetNewResources(string key,string resPath)
        {
            
            // A null or empty key returns null without loading anything.
            if (string.IsNullOrEmpty(key))
                return null;
            // The branch is chosen by substring, not prefix, and tested in this order. A key
            // containing both "sprite_" and "material_" is treated as a sprite.
            if (key.Contains("sprite_"))
            {
                if (_resourceD == null)
                    _resourceD = new Dictionary<string, SpriteQuote>();
                Sprite sp = null;
                // A cache hit returns the stored asset and ignores resPath, so one key always
                // returns whatever was loaded first. A hit does not raise the count.
                if (_resourceD.ContainsKey(key))
                {
                    sp = _resourceD[key].sp;
                }
                else
                {
                    // On a miss, the asset is loaded and stored with count 1 through
                    // AddNewReources. If the path finds nothing, null is returned and nothing is
                    // cached, so the next call tries to load again.
                    sp = Resources.Load<Sprite>(resPath);
                    AddNewReources<Sprite>(key, sp);
                }
                return sp;
            }
            else if (key.Contains("material_"))
            {
                // Material branch; it follows the same hit, miss and null rules as the sprite
                // branch.
                if (_materialD == null)
                    _materialD = new Dictionary<string, MaterialQuote>();
                Material ma = null;
                if (_materialD.ContainsKey(key))
                {
                    ma = _materialD[key].mt;
                }
                else
                {
                    ma = Resources.Load<Material>(resPath);
                    AddNewReources<Material>(key, ma);
                }
                return ma;
            }
            
            else if (key.Contains("shader_"))
            {
                // Shader branch; it follows the same hit, miss and null rules as the sprite
                // branch.
                if (_shaderD == null)
                    _shaderD = new Dictionary<string, ShaderQuote>();
                Shader shader = null;
                if (_shaderD.ContainsKey(key))
                {
                    shader = _shaderD[key].sd;
                }
                else
                {
                    shader = Resources.Load<Shader>(resPath);
                    AddNewReources<Shader>(key, shader);
                }
                return shader;
            }
            else if (key.Contains("gameObject_"))
            {
                // Object branch for prefabs and other assets loaded without a type. The returned
                // object is the cached asset itself.
                if (_ObjD == null)
                    _ObjD = new Dictionary<string, ObjectQuote>();
                Object obj = null;
                if (_ObjD.ContainsKey(key))
                {
                    obj = _ObjD[key].obj;
                }
                else
                {
                    obj = Resources.Load(resPath);
                    AddNewReources<Object>(key, obj);
                }
                return obj;
            }

            // A key with none of the four tags returns null and loads nothing.
            return null;
        }
        /// <summary>
        /// Chooses the dictionary by the asset's runtime type, not by the key, so an asset stored
        /// under an untagged key cannot be found later by GetNewResources. A null asset or empty
        /// key is ignored.
        /// </summary>
        public void AddNewReources<T>(string key, T res)
        {
            if (res == null || string.IsNullOrEmpty(key))
                return;
            // Sprite, Material and Shader are all UnityEngine.Object, so they are tested before
            // the general Object branch; otherwise they would land in _ObjD.
            if ((res as Sprite) != null)
            {
                if (_resourceD == null)
                    _resourceD = new Dictionary<string, SpriteQuote>();
                Sprite sp = (res as Sprite);
                SpriteQuote spq = null;
                // An existing key only has its count raised. The stored asset is kept and the new
                // res is not stored.
                if (_resourceD.ContainsKey(key))
                {
                    spq = _resourceD[key];
                    spq.quoteCnt++;
                }
                else
                {
                    spq = new SpriteQuote();
                    spq.quoteCnt = 1;
                    spq.sp = sp;
                    _resourceD.Add(key, spq);
                }
            }
            else if ((res as Material) != null)
            {
                if (_materialD == null)
                    _materialD = new Dictionary<string, MaterialQuote>();
                Material ma = (res as Material);
                MaterialQuote maq = null;
                if (_materialD.ContainsKey(key))
                {
                    maq = _materialD[key];
                    maq.quoteCnt++;
                }
                else
                {
                    maq = new MaterialQuote();
                    maq.quoteCnt = 1;
                    maq.mt = ma;
                    _materialD.Add(key, maq);
                }
            }
            else if ((res as Shader) != null)
            {
                if (_shaderD == null)
                    _shaderD = new Dictionary<string, ShaderQuote>();
                Shader shader = (res as Shader);
                ShaderQuote sdq = null;
                if (_shaderD.ContainsKey(key))
                {
                    sdq = _shaderD[key];
                    sdq.quoteCnt++;
                }
                else
                {
                    sdq = new ShaderQuote();
                    sdq.quoteCnt = 1;
                    sdq.sd = shader;
                    _shaderD.Add(key, sdq);
                }
            }
            else if ((res as Object) != null)
            {
                // Catches any other UnityEngine.Object. A T that is not a Unity object matches no
                // branch and is ignored.
                if (_ObjD == null)
                    _ObjD = new Dictionary<string, ObjectQuote>();
                Object obj = (res as Object);
                ObjectQuote oq = null;
                if (_ObjD.ContainsKey(key))
                {
                    oq = _ObjD[key];
                    oq.quoteCnt++;
                }
                else
                {
                    oq = new ObjectQuote();
                    oq.quoteCnt = 1;
                    oq.obj = obj;
                    _ObjD.Add(key, oq);
                }
            }
        }
        /// <summary>
        /// res only selects which dictionary to use. It is not compared with the cached asset, and
        /// only the key decides which entry changes. A key missing from its dictionary changes
        /// nothing.
        /// </summary>
        public void DeleteResources<T>(string key, T res, bool isDestroy = false)
        {
            if (res == null || string.IsNullOrEmpty(key))
                return;
            if ((res as Sprite) != null)
            {
                Sprite sp = (res as Sprite);
                SpriteQuote spq = null;
                if (_resourceD != null && _resourceD.ContainsKey(key))
                {
                    spq = _resourceD[key];
                    spq.quoteCnt--;
                    // Counts floor at 0. After two adds and three deletes the count is 0, not -1,
                    // and DeleteAllResources will then sweep the entry.
                    if (spq.quoteCnt < 0)
                        spq.quoteCnt = 0;
                    // With isDestroy, the entry is removed whatever its remaining count is.
                    if (isDestroy)
                    {
                        _resourceD.Remove(key);
                        // This only drops the cache's references; this method does not unload or
                        // destroy the asset.
                        spq.sp = null;
                        spq = null;

                    }
                }
                else
                    sp = null;
            }
            else if ((res as Material) != null)
            {
                Material ma = (res as Material);
                MaterialQuote maq = null;
                if (_materialD!=null&&_materialD.ContainsKey(key))
                {
                    // Same count-down and optional removal as the sprite branch, for materials.
                    maq = _materialD[key];
                    maq.quoteCnt--;
                    if (maq.quoteCnt < 0)
                        maq.quoteCnt = 0;
                    if (isDestroy)
                    {
                        _materialD.Remove(key);
                        maq.mt = null;
                        maq = null;

                    }
                }
                else
                    ma = null;
            }
            else if ((res as Shader) != null)
            {
                Shader shader = (res as Shader);
                ShaderQuote sdq = null;
                if (_shaderD != null && _shaderD.ContainsKey(key))
                {
                    // Same count-down and optional removal as the sprite branch, for shaders.
                    sdq = _shaderD[key];
                    sdq.quoteCnt--;
                    if (sdq.quoteCnt < 0)
                        sdq.quoteCnt = 0;
                    if (isDestroy)
                    {
                        _shaderD.Remove(key);
                        sdq.sd= null;
                        sdq = null;

                    }
                }
                else
                    shader = null;
            }
            else if ((res as Object) != null)
            {
                Object obj = (res as Object);
                ObjectQuote oq = null;
                if (_ObjD != null && _ObjD.ContainsKey(key))
                {
                    // Same count-down and optional removal as the sprite branch, for other
                    // objects.
                    oq = _ObjD[key];
                    oq.quoteCnt--;
                    if (oq.quoteCnt < 0)
                        oq.quoteCnt = 0;
                    if (isDestroy)
                    {
                        _ObjD.Remove(key);
                        oq.obj = null;
                        oq = null;

                    }
                }
                else
                    obj = null;
            }
        }
        /// <summary>
        /// Without DestroyAll, it removes only entries whose count is 0 or less and keeps those
        /// still in use. With DestroyAll, it empties every cache and sets the dictionaries to null;
        /// the next use recreates them.
        /// </summary>
        public void DeleteAllResources(bool DestroyAll = false)
        {
            try
            {
                if (_resourceD != null)
                {
                    if (_resourceD.Keys != null)

                        foreach (string key in new List<string>(_resourceD.Keys))
                        {
                            // The loop runs over a copied key list, because removing from a
                            // dictionary while enumerating its live Keys would throw an exception.
                            SpriteQuote spq = _resourceD[key];
                            if (spq != null)
                            {
                                // For example, counts of 2 and 0 keep the first entry and drop the
                                // second, unless DestroyAll drops both.
                                if (DestroyAll || spq.quoteCnt <= 0)
                                {
                                    _resourceD.Remove(key);
                                    spq.sp = null;
                                    spq = null;
                                }
                            }
                        }
                }
                if (_materialD != null)
                {
                    if (_materialD.Keys != null)
                        foreach (string key in new List<string>(_materialD.Keys))
                        {
                            MaterialQuote maq = _materialD[key];
                            if (maq != null)
                            {
                                if (DestroyAll || maq.quoteCnt <= 0)
                                {
                                    _materialD.Remove(key);
                                    maq.mt = null;
                                    maq = null;
                                }
                            }
                        }
                }
                if (_shaderD != null)
                {
                    if (_shaderD.Keys != null)
                        foreach (string key in new List<string>(_shaderD.Keys))
                        {
                            ShaderQuote sdq = _shaderD[key];
                            if (sdq != null)
                            {
                                if (DestroyAll || sdq.quoteCnt <= 0)
                                {
                                    _shaderD.Remove(key);
                                    sdq.sd = null;
                                    sdq = null;
                                }
                            }
                        }
                }
                if (_ObjD != null)
                {
                    if (_ObjD.Keys != null)
                        foreach (string key in new List<string>(_ObjD.Keys))
                        {
                            ObjectQuote oq = _ObjD[key];
                            if (oq != null)
                            {
                                if (DestroyAll || oq.quoteCnt <= 0)
                                {
                                    _ObjD.Remove(key);
                                    oq.obj = null;
                                    oq = null;
                                }
                            }
                        }
                }

                // The dictionaries are already emptied above; setting them to null here makes the
                // Get and Add methods build fresh ones.
                if (DestroyAll)
                {
                    if (_shaderD != null)
                    {
                        _shaderD.Clear();
                        _shaderD = null;
                    }
                    if (_materialD != null)
                    {
                        _materialD.Clear();
                        _materialD = null;
                    }
                    if (_resourceD != null)
                    {
                        _resourceD.Clear();
                        _resourceD = null;
                    }
                    if (_ObjD != null)
                    {
                        _ObjD.Clear();
                        _ObjD = null;
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception is logged and swallowed. Dictionaries handled before the failure
                // stay changed, and the rest stay as they were.
                Debugger.Debuger._i(e.ToString());
            }
        }
    }

    #endregion
}
