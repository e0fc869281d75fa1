/*
 * Holds two Randomizers that draw image indices from the children of goodSequence and badSequence;
 * they are null until Awake builds them, and HopscotchLevel's MakeHopscotch draws from them.
 */
using UnityEngine;
using EduUtils.GameUtil;
using EduUtils.Visual;

public class HopscotchRandom : MonoBehaviour {

  public ObjectSequence goodSequence;
  public ObjectSequence badSequence;

  private Randomizer goodImageRandom;
  private Randomizer badImageRandom;

  public Randomizer GoodImageRandom
  {
    get
    {
      return goodImageRandom;
    }

    private set
    {
      goodImageRandom = value;
    }
  }

  public Randomizer BadImageRandom
  {
    get
    {
      return badImageRandom;
    }

    set
    {
      badImageRandom = value;
    }
  }

  public void Awake()
  {
    GoodImageRandom = new Randomizer(goodSequence.children);
    badImageRandom = new Randomizer(badSequence.children);
  }

  

}
