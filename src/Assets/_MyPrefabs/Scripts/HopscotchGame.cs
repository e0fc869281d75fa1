/*
 * Runs a series of hopscotch levels. Start registers the sound effects and voice clips with a
 * freshly reset SoundManager, subscribes to every level's events and activates the level at
 * currentLevelIndex. The handlers here turn level events into sounds, particles, lost lives and
 * the end of the game, while each level owns its board logic. A finished level is hidden, the
 * index advances and the camera glides to the x the level supplied; passing the last level wins
 * with die(1), and running out of lives loses with die(0).
 */
using DG.Tweening;
using EduUtils.Common;
using EduUtils.GameUtil;
using EduUtils.Sound;
using EduUtils.Visual;
using Scripts.Interface;
using UnityEngine;

public class HopscotchGame : MainGameScript<string>
{
    public LifeHUD lifeHud;
    public ParticleSystemCleaner starsFX;

    public AudioClip[] elementsClips;
    public AudioClip goodFXClip;
    public AudioClip badFXClip;
    public AudioClip clickFX;
    public AudioClip jumpFX;
    public Transform camTransform;
    public HopscotchLevel[] levels;

    [ReadOnly]
    public int currentLevelIndex;

    private EduUtils.Sound.SoundClip goodFXSoundClip;
    private EduUtils.Sound.SoundClip badFXSoundClip;
    private EduUtils.Sound.SoundClip clickFXSoundClip;
    private EduUtils.Sound.SoundClip jumpFXSoundClip;

    /// <summary>
    /// Cached in Start and used by LoadLevel and the square handlers, so LoadLevel must not run
    /// before Start.
    /// </summary>
    private SoundManager sManager;


    /// <summary>
    /// Use this for initialization
    /// </summary>
    public void Start()
    {
        SoundManager.reset();
        sManager = SoundManager.getInstance();
        goodFXSoundClip = sManager.addSound(goodFXClip, "SFX");
        badFXSoundClip = sManager.addSound(badFXClip, "SFX");
        clickFXSoundClip = sManager.addSound(clickFX, "SFX");
        jumpFXSoundClip = sManager.addSound(jumpFX, "SFX");
        jumpFXSoundClip.RelativeVolume = .25f;
        sManager.addSounds(elementsClips, "VOICE");
        //Subscribe to the level events
        foreach (var level in levels)
        {
            level.LevelDone +=
              Level_LevelDone;
            level.OnCheckButtonClick +=
              Level_OnCheckButtonClick;
            level.OnSquareEnter +=
              Level_OnSquareEnter;
            level.OnSquareExit +=
              Level_OnSquareExit;
            level.OnSquareClick +=
              Level_OnSquareClick;
            level.OnBubuJump += 
              Level_OnBubuJump;
        }
        LoadLevel();
    }

    void Level_OnBubuJump()
    {
        jumpFXSoundClip.Play();
    }

    void Level_OnSquareClick()
    {
        sManager.CleanUp();
        clickFXSoundClip.Play();
    }


    void Level_OnSquareExit()
    {
        sManager.StopAll();
    }


    /// <summary>
    /// elementName is the name of the hovered square's image; a VOICE clip with that name is
    /// played, and a name with no matching clip is ignored.
    /// </summary>
    void Level_OnSquareEnter(string elementName)
    {
        if (elementName != "" &&
            sManager.getLayerByName("VOICE").getSoundByName(elementName) != null)
        {
            var sClip = sManager.getLayerByName("VOICE").getSoundByName(elementName);
            sManager.Play(sClip);
        }
    }


    void Level_OnCheckButtonClick(bool goodSelection)
    {
        if (goodSelection)
        {
            goodFXSoundClip.Play();
            Instantiate(starsFX, Vector3.zero, transform.rotation);
        }
        else
        {
            // Without a LifeHUD a wrong check costs only the bad sound; when the last life goes
            // the game ends with die(0) and the bad sound is skipped.
            if (lifeHud != null)
            {
                if (lifeHud.decreaseLifes() <= 0)
                {
                    Debug.Log("END GAME BAD!");
                    this.die(0);
                    return;
                }
            }
            badFXSoundClip.Play();
        }
    }


    void Level_LevelDone(float camX)
    {
        // Hides the finished level before advancing; with 3 levels, the index becomes 3 after the
        // last one, so the game is won and no level is loaded.
        levels[currentLevelIndex].gameObject.SetActive(false);
        currentLevelIndex++;
        if (currentLevelIndex >= levels.Length)
        {
            Debug.Log("END GAME GOOD!");
            this.die(1);
            return;
        }
        LoadLevel();
        // camX is the finished level's cameraX, and the camera moves there over one second.
        camTransform.DOMoveX(camX,1f,false);
    }

    public void LoadLevel()
    {
        sManager.CleanUp();

        levels[currentLevelIndex].gameObject.SetActive(true);

    }
}
