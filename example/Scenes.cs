/*
 * Games maps each game name to a method that builds that game. Build makes an inactive Scene root
 * with a hidden Prefabs holder and a camera, runs that method, then activates the root and returns
 * the game component. Each scene method starts from Game<T>, which adds the lives and the shared
 * sound fields, and then fills the other fields through dynamic, so every name it writes must
 * match a public member of that game type. The helpers place objects at local offsets and build
 * ObjectSequences whose first child shows. root, prefabs and cameraTransform are only usable after
 * Build has set them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EduUtils;
using EduUtils.Visual;
using UnityEngine;

/// <summary>
/// Builds each game's scene in code, as Unity would load it: blank sprites, clips named as the images
/// they voice, prefabs under an inactive holder, all under a root that is activated once the fields are set.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Keys are the names Program accepts on the command line, and each value runs once per Build.
    /// TradesGame and UIAnimalLetter have no builder of their own and go through LetterGame with
    /// their word lists.
    /// </summary>
    public static readonly Dictionary<string, Func<MonoBehaviour>> Games = new Dictionary<string, Func<MonoBehaviour>>
    {
        { "BubuArcherGame", BubuArcher },
        { "FoundGLetterInWord", FoundGLetter },
        { "ImagesWithLetterFGame", ImagesWithLetterF },
        { "ZooCountGame", ZooCount },
        { "BubuJobenGame", BubuJoben },
        { "CrayonsCountGame", CrayonsCount },
        { "MaskFitGame", MaskFit },
        { "TradesGame", () => LetterGame<TradesGame>(TradesWords) },
        { "UIAnimalLetter", () => LetterGame<UIAnimalLetter>(AnimalWords) },
        { "HopscotchGame", Hopscotch },
        { "IngredientsGame", Ingredients },
        { "WasteCollectGame", WasteCollect }
    };

    /// <summary>
    /// Fruits and Things serve as the good and bad pictures. Pictures puts fruits first, and clip
    /// arrays built from Fruits.Concat(Things) follow the same order, so clip k carries the name of
    /// picture k.
    /// </summary>
    private static readonly string[] Fruits = { "apple", "pear", "plum", "cherry", "banana" };
    private static readonly string[] Things = { "shoe", "chair", "spoon", "clock", "hammer" };
    // Zidar..vizitiu hold a z; the rest don't.
    private static readonly string[] TradesWords =
    {
        "zidar", "frizer", "zugrav", "vanzator", "ziarist", "zarzavagiu", "zilier", "cizmar", "zootehnist", "vizitiu",
        "medic", "pompier", "brutar", "pilot", "fermier", "croitor", "pescar", "sofer", "bucatar", "profesor"
    };
    /// <summary>
    /// The first 14 words hold a u and the other 15 don't, which matches LetterGame's order: images
    /// with the letter first.
    /// </summary>
    private static readonly string[] AnimalWords =
    {
        "duck", "buffalo", "gull", "mule", "puma", "turkey", "turtle", "bull", "kudu", "puffin", "budgie", "skunk", "vulture", "cuckoo",
        "cat", "dog", "horse", "lion", "tiger", "zebra", "fox", "wolf", "bear", "sheep", "goat", "pig", "owl", "deer", "hen"
    };
    /// <summary>
    /// The first 14 words start with j and the last 14 don't.
    /// </summary>
    private static readonly string[] JWords =
    {
        "jam", "jar", "jeep", "jelly", "jet", "jug", "juice", "jacket", "jaguar", "judge", "jellyfish", "jewel", "jigsaw", "joker",
        "apple", "ball", "cat", "dog", "egg", "fish", "goat", "hat", "kite", "lion", "moon", "nest", "owl", "pig"
    };

    /// <summary>
    /// Set by Build and read by every helper below, so no scene method can run before Build.
    /// </summary>
    private static Transform root;
    private static Transform prefabs;
    private static Transform cameraTransform;

    public static MonoBehaviour Build(string game)
    {
        Engine.Clear();
        root = new GameObject("Scene").transform;
        // The root stays inactive while the builder runs, so its components are activated together
        // once every child and field exists. ObjectSequence.Awake, for one, reads its children,
        // and Sequence adds those only after the component itself.
        root.gameObject.SetActive(false);
        // Prefabs keeps its own active flag off, so templates and effects under it stay inactive
        // even after root is activated.
        prefabs = Hidden(Obj("Prefabs", root).transform);
        cameraTransform = Obj("Main Camera", root).transform;
        cameraTransform.gameObject.AddComponent<Camera>();
        // EDUCam sits beside the Camera so that its Awake picks that Camera up as attachedCamera
        // and sets EDUCam.Instance.
        cameraTransform.gameObject.AddComponent<EDUCam>();
        // Indexing Games throws for an unknown name, so Program checks the key before it calls
        // Build.
        MonoBehaviour behaviour = Games[game]();
        root.gameObject.SetActive(true);
        return behaviour;
    }

    #region Scenes

    private static MonoBehaviour BubuArcher()
    {
        dynamic game = Game<BubuArcherGame>();
        game.hitFX = Clip("hitFX");
        game.elementsClips = Clips(Fruits.Concat(Things));
        // Four targets at x = i*3-2, that is -2, 1, 4 and 7 along y = 2, and each holds the fruit
        // and thing pictures.
        game.archerTargets = Enumerable.Range(0, 4).Select(i => Pictures("Target " + (i + 1), root, i * 3 - 2, 2)).ToArray();
        game.bubuHead = Sequence("Bubu", root, new[] { "Bubu happy", "Bubu sad" }, -8, -3);
        MouseLook archer = Add<MouseLook>("Archer", root, -6, -3);
        archer.clamp = true;
        archer.maxAngle = 90;
        // The arrow is a child of the archer at local (1, 0), so it moves and turns with the
        // archer's transform.
        game.arrow = Sprite("Arrow", archer.transform, 1, 0).transform;
        game.toAsk = 2;
        return game;
    }

    private static MonoBehaviour FoundGLetter()
    {
        dynamic game = Game<FoundGLetterInWord>();
        string[] words = { "goat", "gift", "grapes", "dog", "tiger", "egg" };
        string[] colours = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple" };
        game.enterFXClip = Clip("enterFX");
        game.imageClips = Clips(words);
        game.imagesSequence = Sequence("Image", root, words, 0, 1);
        // Child 0 is the empty bubble, so colour i sits at child i+1: Red at 1 through Purple at
        // 6.
        game.bubbleSequence = Sequence("Bubble", root, new[] { "Empty bubble" }.Concat(colours.Select(x => x + " bubble")), 0, 3);
        // Six buttons at x = i*2-5, from -5 to 5 in steps of 2, in the same order as colours.
        game.colorButtons = colours.Select((x, i) => Button(x, i * 2 - 5, -3)).ToArray();
        game.relistenButton = Relisten();
        game.toAsk = 2;
        return game;
    }

    private static MonoBehaviour ImagesWithLetterF()
    {
        dynamic game = Game<ImagesWithLetterFGame>();
        string[] words = { "fish", "frog", "fork", "flower", "giraffe", "cat", "sun", "ball", "house", "tree" };
        game.clips = Clips(words);
        // The images are built under the inactive prefabs holder, so this template stays inactive
        // in the scene.
        game.imageSequencePrefab = Sequence("Image", prefabs, words);
        game.spawnPosition = Obj("Spawn point", root, 0, 1).transform;
        game.clickableButtons = YesNo();
        game.relistenButton = Relisten();
        game.toAsk = 3;
        // From(-10, true, false) moves the pitcher to x = -10 at once and tweens it back to 0 over
        // one second. The id, the disabled auto-kill and Pause leave the tween waiting to be
        // played, and played again, by its id.
        Sprite("Pitcher", root, 0, 3).transform.DOMoveX(0, 1).From(-10, true, false).SetId("PITCHER").SetAutoKill(false).Pause();
        return game;
    }

    private static MonoBehaviour ZooCount()
    {
        dynamic game = Game<ZooCountGame>();
        string[] animals = { "lion", "monkey", "zebra", "elephant" };
        // numbers holds "0" to "7". Skip(1) gives 1..7 and Take(7) gives 0..6, so at each child
        // index the top number is one more than the bottom one.
        string[] numbers = Enumerable.Range(0, 8).Select(x => x.ToString()).ToArray();
        ZooTruck truck = Add<ZooTruck>("Truck", root, -12, -1);
        truck.start_X = -12;
        truck.speed = 1.5f;
        truck.mask_X = 4;
        truck.buttons = new[] { Sprite("Plus", root, 4, -4), Sprite("Minus", root, 2, -4) };
        truck.frontMask = Sprite("Truck door", truck.transform).transform;
        truck.truckNumber = Sequence("Truck number", truck.transform, numbers.Skip(1));
        truck.truckAnimalSequence = Sequence("Truck animal", truck.transform, animals);
        Add<TruckWheel>("Wheel", truck.transform, -1, -1);
        Add<TruckWheel>("Wheel", truck.transform, 1, -1);
        truck.upCageNumber = Sequence("Up number", root, numbers.Skip(1), -5, 2);
        truck.bottomCageNumber = Sequence("Bottom number", root, numbers.Take(7), -5, -2);
        game.truck = truck;
        // Seven cages per row at x = i-3, so -3..3, and each animal sequence starts hidden.
        game.upCageAnimals = Enumerable.Range(0, 7).Select(i => Hidden(Sequence("Up cage", root, animals, i - 3, 2))).ToArray();
        game.bottomCageAnimals = Enumerable.Range(0, 7).Select(i => Hidden(Sequence("Bottom cage", root, animals, i - 3, -2))).ToArray();
        game.checkButton = Sprite("Check", root, 6, -4);
        game.toAsk = 2;
        return game;
    }

    private static MonoBehaviour BubuJoben()
    {
        // Goes through LetterGame with JWords, then adds Bubu's three faces and the Joben sprite.
        dynamic game = LetterGame<BubuJobenGame>(JWords);
        game.bubuHead = Sequence("Bubu", root, new[] { "Bubu", "Bubu happy", "Bubu sad" }, -8, -3);
        Transform joben = Sprite("Joben", root, 0, 3).transform;
        // Both Joben tweens start paused and carry ids. The move puts Joben at x = -10 and runs
        // back to 0, and the scale puts it at 0 and grows it to 1, each over one second.
        joben.DOMoveX(0, 1).From(-10, true, false).SetId("JOBEN_MOVE").SetAutoKill(false).Pause();
        joben.DOScale(1, 1).From(0, true, false).SetId("JOBEN_SCALE").SetAutoKill(false).Pause();
        return game;
    }

    private static MonoBehaviour CrayonsCount()
    {
        dynamic game = Game<CrayonsCountGame>();
        string[] crayons = { "red crayon", "blue crayon", "green crayon", "yellow crayon", "orange crayon", "purple crayon" };
        game.clickFXClip = Clip("clickFX");
        // Six table crayons at x = -5, -3, -1, 1, 3, 5, each able to show any of the six colours.
        // The box crayons sit at x = -2.5..2.5 inside the box and start hidden.
        game.tableCreyons = Enumerable.Range(0, 6).Select(i => Sequence("Crayon " + (i + 1), root, crayons, i * 2 - 5, -3)).ToArray();
        Transform box = Sprite("Box", root, 0, 2).transform;
        game.box = box;
        game.boxCrayons = Enumerable.Range(0, 6).Select(i => Hidden(Sequence("Box crayon", box, crayons, i - 2.5f, 0))).ToArray();
        game.tick = Sprite("Check", root, 6, -4);
        game.minEnabledCrayons = 2;
        game.maxEnabledCrayons = 4;
        game.toAsk = 2;
        return game;
    }

    private static MonoBehaviour MaskFit()
    {
        dynamic game = Game<MaskFitGame>();
        string[] shapes = { "circle", "square", "triangle", "star", "heart", "moon", "diamond" };
        game.bubbleFX = Effect("Bubbles");
        // The mask holder sits at (-4.5, 0), and its shapes are laid out on a grid three wide
        // around it.
        GameObject mask = Obj("Mask", root, -4.5f, 0);
        for (int i = 0; i < shapes.Length; i++)
        {
            // Shape i goes to x = i%3-1 and y = i/3-1 with integer division, so circle is at
            // (-1,-1), star at (-1,0) and diamond at (-1,1). Each shape shows its red variant
            // first, then blue and green.
            Sequence(shapes[i], mask.transform, new[] { "red ", "blue ", "green " }.Select(x => x + shapes[i]), i % 3 - 1, i / 3 - 1);
        }
        game.leftMask = mask;
        game.stars = Enumerable.Range(0, 4).Select(i =>
        {
            // Four stars at x = -1.5..1.5 along y = 4, each stacking Empty, Star and Frame
            // children in that order.
            GameObject star = Obj("Star " + (i + 1), root, i - 1.5f, 4);
            Sprite("Empty", star.transform);
            Sprite("Star", star.transform);
            Sprite("Frame", star.transform);
            return star;
        }).ToArray();
        game.min = 1;
        game.max = 3;
        game.rounds = 1;
        return game;
    }

    private static MonoBehaviour Hopscotch()
    {
        dynamic game = Game<HopscotchGame>();
        game.clickFX = Clip("clickFX");
        game.jumpFX = Clip("jumpFX");
        game.elementsClips = Clips(Fruits.Concat(Things));
        game.camTransform = cameraTransform;
        HopscotchRandom random = Add<HopscotchRandom>("Random", root);
        random.goodSequence = Sequence("Good pictures", prefabs, Fruits);
        random.badSequence = Sequence("Bad pictures", prefabs, Things);
        ObjectSequence bubu = Sequence("Bubu", root, new[] { "Bubu", "Bubu ready", "Bubu jumping" }, -2, 0);
        GameObject check = Sprite("Check", root, 6, -4);
        HopscotchLevel[] levels = new HopscotchLevel[2];
        for (int l = 0; l < levels.Length; l++)
        {
            // Level l sits at x = l*20 with cameraX (l+1)*20, so level 1 is at 0 with 20 and level
            // 2 at 20 with 40. goodStuffs grows from 2 to 3.
            levels[l] = Add<HopscotchLevel>("Level " + (l + 1), root, l * 20, 0);
            levels[l].bubu = bubu;
            // Reads back the starsFX that Game<T> set by reflection, so both levels share the
            // game's one effect.
            levels[l].starsFX = game.starsFX;
            levels[l].checkButton = check;
            levels[l].random = random;
            levels[l].goodStuffs = 2 + l;
            levels[l].mouseEnterColor = new Color(1, 1, 0);
            levels[l].selectedColor = new Color(0, 1, 0);
            levels[l].cameraX = (l + 1) * 20;
            levels[l].jumpForce = 1;
            levels[l].jumptDuration = 0.25f;
            for (int i = 0; i < 6; i++)
            {
                // Six squares at x = 0, 1.5 .. 7.5 with y cycling -1, 0, 1. Each is a Pictures
                // holder that also gets its own SpriteRenderer.
                Pictures("Square " + (i + 1), levels[l].transform, i * 1.5f, i % 3 - 1).gameObject.AddComponent<SpriteRenderer>();
            }
        }
        // Only the first level starts active.
        Hidden(levels[1]);
        game.levels = levels;
        return game;
    }

    private static MonoBehaviour Ingredients()
    {
        dynamic game = Game<IngredientsGame>();
        string[] ingredients =
        {
            "egg", "potato", "fish", "chicken", "onion", "mushroom", "cheese", "pepper", "zucchini", "eggplant", "tomato", "bacon", "sausage", "shrimp", "tofu",
            "milk", "water", "apple juice", "tea", "yogurt", "honey", "jam", "cereal", "ice cream", "lemonade", "soup", "salt", "sugar", "cocoa", "cream"
        };
        // One template sequence whose 30 children are ingredient sprites, each hidden and carrying
        // an Ingredient.
        ObjectSequence prefab = Add<ObjectSequence>("Ingredients", prefabs);
        for (int i = 0; i < ingredients.Length; i++)
        {
            Ingredient ingredient = Hidden(Sprite(ingredients[i], prefab.transform).AddComponent<Ingredient>());
            // The first 15 names can be fried and the last 15 cannot, so moving a name across
            // index 15 changes its type.
            ingredient.ingredientType = i < 15 ? Ingredient.Type.CAN_BE_FRIED : Ingredient.Type.CANNOT_BE_FRIED;
        }
        game.ingredientsPrefab = prefab;
        // 12 places in rows of 4: x = -6, -4.5, -3, -1.5 and y = -2, -0.5, 1.
        game.spawnPoints = Places(12, 4);
        game.stars = Stars(9);
        return game;
    }

    private static MonoBehaviour WasteCollect()
    {
        dynamic game = Game<WasteCollectGame>();
        // The kinds are in the same order as the answer bins at 409, so kind index k lines up with
        // answer index k.
        string[][] kinds =
        {
            new[] { "bottle", "yogurt cup", "straw" },
            new[] { "newspaper", "carton", "paper bag" },
            new[] { "banana peel", "apple core", "egg shell" }
        };
        game.clickFXClip = Clip("clickFX");
        game.effectFX = Effect("Stars");
        game.selectedColor = new Color(0, 1, 0);
        game.hoverColor = new Color(1, 1, 0);
        game.jumpPower = 2;
        game.jumpDuration = 0.5f;
        ObjectSequence waste = Add<ObjectSequence>("Waste", prefabs);
        foreach (string[] kind in kinds)
        {
            Sequence("Item", waste.transform, kind);
        }
        // The Waste template ends with three Item sequences, one per kind, followed by one Outline
        // sequence that holds the matching outline sequences in the same kind order.
        ObjectSequence outline = Add<ObjectSequence>("Outline", waste.transform);
        foreach (string[] kind in kinds)
        {
            Sequence("Outline", outline.transform, kind.Select(x => x + " outline"));
        }
        game.wastePrefab = waste;
        // 27 places in rows of 9: x from -6 to 6 in steps of 1.5, and y = -2, -0.5 and 1.
        game.positions = Places(27, 9);
        game.answers = new[] { Button("Plastic bin", -4, -3), Button("Paper bin", 0, -3), Button("Organic bin", 4, -3) };
        game.stars = Stars(9);
        return game;
    }

    // A yes/no letter game: the images with the letter first, then those without.
    private static dynamic LetterGame<T>(string[] words) where T : MonoBehaviour, new()
    {
        dynamic game = Game<T>();
        ObjectSequence images = Sequence("Image", prefabs, words, 0, 1);
        foreach (GameObject image in images.children)
        {
            image.AddComponent<_2dxFX_NewTeleportation2>()._Fade = 1;
        }
        game.imagesClips = Clips(words);
        game.imageSequence = images;
        // Unlike the one from Relisten, this button gets no ClickableButton.
        game.relistenButton = Button("Relisten", 7, 4);
        game.answerButtons = YesNo();
        game.toAsk = 3;
        return game;
    }

    #endregion

    #region Parts

    // The fields every game has: its sounds, three lives and its stars effect.
    private static dynamic Game<T>() where T : MonoBehaviour, new()
    {
        T game = Add<T>(typeof(T).Name, root);
        // Three Life sprites at local x = 0, 1, 2 under the HUD at (-8, 4). LifeHUD.decreaseLifes
        // hides the last active child on each call, so these children are the lives.
        LifeHUD lifes = Add<LifeHUD>("Lives", root, -8, 4);
        for (int i = 0; i < 3; i++)
        {
            Sprite("Life", lifes.transform, i, 0);
        }
        // GetField finds public fields only. For a type without starsFX it returns null, and ?.
        // then skips the whole call, including Effect("Stars"), so no effect is built for that
        // type.
        typeof(T).GetField("starsFX")?.SetValue(game, Effect("Stars"));
        // Through dynamic, every T must expose lifeHud, goodFXClip and badFXClip, or these
        // assignments throw at run time.
        dynamic fields = game;
        fields.lifeHud = lifes;
        fields.goodFXClip = Clip("goodFX");
        fields.badFXClip = Clip("badFX");
        return game;
    }

    private static GameObject Obj(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject obj = new GameObject(name);
        // SetParent keeps the world position, so localPosition is set afterwards. That makes x and
        // y offsets from the parent, with z at 0.
        obj.transform.SetParent(parent);
        obj.transform.localPosition = new Vector3(x, y, 0);
        return obj;
    }

    private static GameObject Sprite(string name, Transform parent, float x = 0, float y = 0)
    {
        GameObject obj = Obj(name, parent, x, y);
        obj.AddComponent<SpriteRenderer>();
        return obj;
    }

    private static T Add<T>(string name, Transform parent, float x = 0, float y = 0) where T : Component, new()
    {
        return Obj(name, parent, x, y).AddComponent<T>();
    }

    private static T Hidden<T>(T component) where T : Component
    {
        // Only the object's own active flag is cleared. Returning the component lets a call wrap a
        // builder in place.
        component.gameObject.SetActive(false);
        return component;
    }

    // A sprite child a name; the first one shows.
    private static ObjectSequence Sequence(string name, Transform parent, IEnumerable<string> names, float x = 0, float y = 0)
    {
        ObjectSequence sequence = Add<ObjectSequence>(name, parent, x, y);
        foreach (string child in names)
        {
            // Each child is added right after the previous one, so childCount is 1 only for the
            // first. For names a, b, c only a is active, and every child sits at the sequence's
            // own position.
            Sprite(child, sequence.transform).SetActive(sequence.transform.childCount == 1);
        }
        return sequence;
    }

    // A sequence of two picture sequences: the good ones (fruit), then the bad ones.
    private static ObjectSequence Pictures(string name, Transform parent, float x, float y)
    {
        ObjectSequence pictures = Add<ObjectSequence>(name, parent, x, y);
        Sequence("Picture", pictures.transform, Fruits);
        Sequence("Picture", pictures.transform, Things);
        return pictures;
    }

    private static ObjectSequence[] Stars(int count)
    {
        // Stars sit at x = i-4 along y = 4, so nine stars span -4..4, each showing Grey star
        // first.
        return Enumerable.Range(0, count).Select(i => Sequence("Star", root, new[] { "Grey star", "Gold star" }, i - 4, 4)).ToArray();
    }

    // Spawn points, kept under a hidden holder.
    private static Transform[] Places(int count, int columns)
    {
        // The holder is hidden, so the places stay inactive. Place i sits at column i%columns and
        // row i/columns, 1.5 apart, starting from (-6, -2).
        Transform places = Hidden(Obj("Places", root).transform);
        return Enumerable.Range(0, count).Select(i => Obj("Place", places, i % columns * 1.5f - 6, i / columns * 1.5f - 2).transform).ToArray();
    }

    // A button whose first child is its highlight.
    private static GameObject Button(string name, float x, float y)
    {
        GameObject button = Sprite(name, root, x, y);
        // The highlight is created first and hidden, which makes it child 0; Relisten relies on
        // that index.
        Sprite(name + " highlight", button.transform).SetActive(false);
        return button;
    }

    private static GameObject[] YesNo()
    {
        return new[] { Button("Yes", -3, -3), Button("No", 3, -3) };
    }

    // FoundGLetterInWord's and ImagesWithLetterFGame's relisten button lights up under the mouse.
    private static GameObject Relisten()
    {
        GameObject button = Button("Relisten", 7, 4);
        // overTarget is the hidden highlight, child 0 from Button.
        button.AddComponent<ClickableButton>().overTarget = button.transform.GetChild(0).gameObject;
        return button;
    }

    private static ParticleSystemCleaner Effect(string name)
    {
        // Effects sit under the inactive prefabs holder. The ParticleSystem goes on first because
        // ParticleSystemCleaner.Awake looks it up on the same object.
        GameObject effect = Obj(name, prefabs);
        effect.AddComponent<ParticleSystem>();
        return effect.AddComponent<ParticleSystemCleaner>();
    }

    private static AudioClip Clip(string name)
    {
        // A one-second mono clip: 44100 samples at 44100 Hz, not streamed. Its name is what
        // Layer.getSoundByName matches against.
        return AudioClip.Create(name, 44100, 1, 44100, false);
    }

    private static AudioClip[] Clips(IEnumerable<string> names)
    {
        return names.Select(Clip).ToArray();
    }

    #endregion
}
