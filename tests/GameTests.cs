/*
 * Plays each example game from its built scene with simulated clicks and hovers, then reads back
 * what a player would see and hear. Helpers read the answer out of the scene: the current children
 * of ObjectSequence components tell which image, target or waste kind is shown, and sprite alpha
 * tells which mask shapes are hidden. Each winning test makes one mistake early, expects two Life
 * objects left, then answers right and expects "die(1)" in the printed output. Each losing test
 * spends the lives and expects "die(0)". Two last tests check a hover highlight and MouseLook
 * aiming.
 */
using System.Linq;
using EduUtils.Visual;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a game: the example's scene, played through mouse messages as a player would.
/// </summary>
public class GameTests : SceneTest
{
    /// <summary>
    /// The tests treat Red, Orange and Yellow as the right group for a word not starting with g,
    /// and Green, Blue and Purple as the right group for one that does. The losing test indexes
    /// three buttons from the other group.
    /// </summary>
    private static readonly string[] Colours = { "Red", "Orange", "Yellow", "Green", "Blue", "Purple" };

    /// <summary>
    /// Takes the newest Image clone, so the answer matches the question now on screen. The letter
    /// games compare this name with their letter.
    /// </summary>
    private static string ShownImage()
    {
        return Shown("Image(Clone)").Last().GetComponent<ObjectSequence>().CurrentChild.name;
    }

    // The shown wastes of one kind, as the player clicks them.
    private static GameObject[] Wastes(int kind)
    {
        // Each waste is a two-level sequence. The outer current index is its kind, which the tests
        // pair as 0, 1 and 2 with the plastic, paper and organic bins. The inner sequence's
        // current child is what gets clicked.
        return Shown("Waste(Clone)").Select(x => x.GetComponent<ObjectSequence>()).Where(x => x.CurrentChildIndex == kind)
            .Select(x => x.CurrentChild.GetComponent<ObjectSequence>().CurrentChild).ToArray();
    }

    private static GameObject Shape(GameObject mask, int index)
    {
        // Resolves to the current child of the shape's ObjectSequence, which is the object clicked
        // or whose alpha is read.
        return mask.transform.GetChild(index).GetComponent<ObjectSequence>().CurrentChild;
    }

    [Fact]
    public void BubuArcher_TheGoodTargetCountsARound_HoverSaysItsElement()
    {
        Play("BubuArcherGame");
        for (int round = 0; round < 3; round++)
        {
            ObjectSequence[] targets = Enumerable.Range(1, 4).Select(i => Sequence("Target " + i)).ToArray();
            // Exactly one of the four targets has index 0; Single throws if a round shows none or
            // several.
            ObjectSequence good = targets.Single(x => x.CurrentChildIndex == 0);
            if (round == 0)
            {
                // Drains earlier output, so the next Heard() holds only what the hover printed.
                // That output must name the good target's inner current child.
                Heard();
                Host.Hover(good.gameObject);
                Assert.Contains("[sound] " + good.CurrentChild.GetComponent<ObjectSequence>().CurrentChild.name, Heard());
                // One miss in the first round; two lives are expected to remain.
                Click(targets.First(x => x != good).gameObject);
                Assert.Equal(2, Lives());
            }
            // The two-second step gives the game time before the next round's targets are read.
            Click(good.gameObject, 2);
        }
        string heard = Heard();
        // A won game must also have played the hit effect.
        Assert.Contains("[sound] hitFX", heard);
        Assert.Contains("die(1)", heard);
    }

    [Fact]
    public void FoundGLetter_TheRightButtonGroupCountsARound()
    {
        Play("FoundGLetterInWord");
        for (int round = 0; round < 3; round++)
        {
            // Which button group is right depends only on whether the shown word starts with g.
            bool startsWithG = Sequence("Image").CurrentChild.name.StartsWith("g");
            if (round == 0)
            {
                Click(startsWithG ? "Red" : "Green");
                Assert.Equal(2, Lives());
                Heard();
                // Relisten replays the shown image's sound, so the drained output must name it.
                Click("Relisten");
                Assert.Contains("[sound] " + Sequence("Image").CurrentChild.name, Heard());
            }
            Click(startsWithG ? "Blue" : "Orange");
        }
        Assert.Contains("die(1)", Heard());
    }

    [Theory]
    [InlineData("ImagesWithLetterFGame", "f")]
    [InlineData("BubuJobenGame", "j")]
    [InlineData("TradesGame", "z")]
    [InlineData("UIAnimalLetter", "u")]
    public void LetterGame_RightAnswersWin_AWrongOneCostsOneLife(string game, string letter)
    {
        Play(game);
        for (int question = 0; question < 3; question++)
        {
            string image = ShownImage();
            if (question == 0)
            {
                // The same wrong answer given twice still leaves two lives: a bad answer costs a
                // life only once per question.
                Click(image.Contains(letter) ? "No" : "Yes");
                Click(image.Contains(letter) ? "No" : "Yes");
                Assert.Equal(2, Lives());
                Heard();
                Click("Relisten");
                Assert.Contains("[sound] " + image, Heard());
            }
            Click(image.Contains(letter) ? "Yes" : "No");
        }
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void ZooCount_FillingBothCagesToSevenCountsARound()
    {
        Play("ZooCountGame");
        for (int round = 0; round < 2; round++)
        {
            // Steps six seconds before counting the shown Up cage animals. The Up number sequence
            // must show the same count.
            Engine.Step(6);
            int up = Shown("Up cage").Count();
            Assert.Equal(up.ToString(), Sequence("Up number").CurrentChild.name);
            if (round == 0)
            {
                // Checking before any Plus is wrong and costs a life.
                Click("Check", 0.1f);
                Assert.Equal(2, Lives());
            }
            // Each Plus adds one animal to the Bottom cage until both cages total seven. For
            // example, three up takes four clicks.
            for (int i = up; i < 7; i++)
            {
                Click("Plus", 0.1f);
            }
            Assert.Equal(7 - up, Shown("Bottom cage").Count());
            Click("Check", 1.5f);
        }
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void CrayonsCount_PickingWhatFillsTheBoxCountsARound()
    {
        Play("CrayonsCountGame");
        for (int round = 0; round < 3; round++)
        {
            // A full box shows six crayons. For example, four shown means Crayon 1 and Crayon 2
            // must be picked.
            int missing = 6 - Shown("Box crayon").Count();
            if (round == 0)
            {
                // A Check with nothing picked counts as a wrong answer.
                Click("Check");
                Assert.Equal(2, Lives());
            }
            for (int i = 1; i <= missing; i++)
            {
                Click(Find("Crayon " + i));
            }
            Click("Check", 0.1f);
            Assert.Equal(6, Shown("Box crayon").Count());
            Engine.Step(3);
        }
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void MaskFit_FindingTheHiddenShapesCountsARound()
    {
        Play("MaskFitGame");
        for (int round = 0; round < 2; round++)
        {
            // The left Mask hides shapes by alpha 0. The player answers on the newest Mask clone
            // by clicking shapes at the same indices.
            GameObject left = Find("Mask");
            GameObject right = Shown("Mask(Clone)").Last();
            int[] hidden = Enumerable.Range(0, 7).Where(i => Shape(left, i).GetComponent<SpriteRenderer>().color.a == 0).ToArray();
            if (round == 0)
            {
                // Clicking a shape that the left mask still shows is the mistake.
                Click(Shape(right, Enumerable.Range(0, 7).Except(hidden).First()));
                Assert.Equal(2, Lives());
            }
            foreach (int i in hidden)
            {
                Click(Shape(right, i));
            }
            // Each right shape earns one Star.
            Assert.Equal(hidden.Length, Shown("Star").Count());
            Engine.Step(3);
        }
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void Hopscotch_MarkingEveryGoodSquareJumpsToTheNextLevel()
    {
        Play("HopscotchGame");
        for (int level = 1; level <= 2; level++)
        {
            // Squares come from the level's saved ObjectSequence components; index 0 marks a good
            // square and 1 a bad one.
            ObjectSequence[] squares = Find("Level " + level).GetComponent<HopscotchLevel>().SavedComponents.Cast<ObjectSequence>().ToArray();
            if (level == 1)
            {
                Click(squares.First(x => x.CurrentChildIndex == 1).gameObject);
                Click("Check");
                Assert.Equal(2, Lives());
            }
            foreach (ObjectSequence square in squares.Where(x => x.CurrentChildIndex == 0))
            {
                Click(square.gameObject);
            }
            // Eight seconds lets the move to the next level finish before its squares are read.
            Click("Check", 8);
        }
        // After two levels, the camera is expected at x = 20.
        Assert.Equal(20, Camera.main.transform.position.x);
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void Ingredients_PickingEveryFriedOneWins()
    {
        Play("IngredientsGame");
        // Every Ingredient in the scene is a choice; only the CAN_BE_FRIED ones are right.
        Ingredient[] ingredients = Object.FindObjectsOfType<Ingredient>();
        Click(ingredients.First(x => x.ingredientType != Ingredient.Type.CAN_BE_FRIED).gameObject);
        Assert.Equal(2, Lives());
        foreach (Ingredient ingredient in ingredients.Where(x => x.ingredientType == Ingredient.Type.CAN_BE_FRIED))
        {
            Click(ingredient.gameObject);
        }
        Assert.Equal(9, Shown("Gold star").Count());
        Engine.Step(2);
        Assert.Contains("die(1)", Heard());
    }

    [Fact]
    public void WasteCollect_EightOfAKindInTheirBinCountsARound()
    {
        Play("WasteCollectGame");
        string[] bins = { "Plastic bin", "Paper bin", "Organic bin" };
        for (int kind = 0; kind < 3; kind++)
        {
            GameObject[] wastes = Wastes(kind);
            // Eight picks of the round's kind give eight gold stars.
            foreach (GameObject waste in wastes.Take(8))
            {
                Click(waste);
            }
            Assert.Equal(8, Shown("Gold star").Count());
            if (kind == 0)
            {
                // A ninth pick adds a star and a second click on it removes that star, so picks
                // toggle.
                Click(wastes[8]);
                Assert.Equal(9, Shown("Gold star").Count());
                Click(wastes[8]);
                Assert.Equal(8, Shown("Gold star").Count());
                // The Paper bin with plastic picked is wrong.
                Click(bins[1]);
                Assert.Equal(2, Lives());
            }
            Click(bins[kind]);
        }
        Assert.Contains("die(1)", Heard());
    }

    #region Losing: each game's own way to run out of lives

    [Fact]
    public void BubuArcher_ABadTargetCostsOneLifeOnce_AllBadOnesLose()
    {
        Play("BubuArcherGame");
        // Bad targets have index 1. The same bad target clicked twice costs one life, and two more
        // bad targets end the game.
        GameObject[] bad = Enumerable.Range(1, 4).Select(i => Sequence("Target " + i)).Where(x => x.CurrentChildIndex == 1).Select(x => x.gameObject).ToArray();
        Click(bad[0]);
        Click(bad[0]);
        Assert.Equal(2, Lives());
        Click(bad[1]);
        Click(bad[2]);
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void FoundGLetter_AWrongButtonCostsOneLifeOnce_ThreeLose()
    {
        Play("FoundGLetterInWord");
        int wrong = Sequence("Image").CurrentChild.name.StartsWith("g") ? 0 : 3;
        Click(Colours[wrong]);
        Click(Colours[wrong]);
        Assert.Equal(2, Lives());
        Click(Colours[wrong + 1]);
        Click(Colours[wrong + 2]);
        Assert.Contains("die(0)", Heard());
    }

    [Theory]
    [InlineData("ImagesWithLetterFGame", "f")]
    [InlineData("BubuJobenGame", "j")]
    [InlineData("TradesGame", "z")]
    [InlineData("UIAnimalLetter", "u")]
    public void LetterGame_AWrongFirstAnswerToThreeQuestionsLoses(string game, string letter)
    {
        Play(game);
        for (int question = 0; question < 3; question++)
        {
            // Each question is answered wrong and then right, so it costs exactly one life.
            bool hasLetter = ShownImage().Contains(letter);
            Click(hasLetter ? "No" : "Yes");
            Click(hasLetter ? "Yes" : "No");
        }
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void ZooCount_AWrongSumCostsOneLifeOnce_ThreeLose()
    {
        Play("ZooCountGame");
        Engine.Step(6);
        // Counts the animals the Bottom cage needs for the cages to total seven.
        int needed = 7 - Shown("Up cage").Count();
        Click("Check", 0.1f);
        Click("Check", 0.1f);
        Assert.Equal(2, Lives());
        // Adds one animal at a time and checks every count except the needed one. Each check is
        // then a wrong sum until no lives remain.
        for (int bottom = 1; Lives() > 0; bottom++)
        {
            Click("Plus", 0.1f);
            if (bottom != needed)
            {
                Click("Check", 0.1f);
            }
        }
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void CrayonsCount_AWrongCountCostsALife_TheTickWaitsForAPick()
    {
        Play("CrayonsCountGame");
        // The second Check with nothing picked costs no life; the tick waits for a pick.
        Click("Check");
        Click("Check");
        Assert.Equal(2, Lives());
        for (int i = 0; i < 2; i++)
        {
            // A pick followed by a second click on the same crayon still re-arms Check. Each pass
            // then costs a life, and two passes end the game.
            Click(Find("Crayon 1"));
            Click(Find("Crayon 1"));
            Click("Check");
        }
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void MaskFit_AShapeThatIsNotHiddenCostsOneLifeOnce_ThreeLose()
    {
        Play("MaskFitGame");
        GameObject left = Find("Mask");
        // Shapes that the left mask shows are wrong picks, and they are taken from the first Mask
        // clone.
        GameObject[] shown = Enumerable.Range(0, 7).Where(i => Shape(left, i).GetComponent<SpriteRenderer>().color.a == 1).Select(i => Shape(Find("Mask(Clone)"), i)).ToArray();
        Click(shown[0]);
        Click(shown[0]);
        Assert.Equal(2, Lives());
        Click(shown[1]);
        Click(shown[2]);
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void Hopscotch_ABadSquareFailsTheCheck_ThreeLose()
    {
        Play("HopscotchGame");
        // The same bad square is clicked and checked three times, and the game is expected to be
        // lost.
        GameObject bad = Find("Level 1").GetComponent<HopscotchLevel>().SavedComponents.Cast<ObjectSequence>().First(x => x.CurrentChildIndex == 1).gameObject;
        for (int i = 0; i < 3; i++)
        {
            Click(bad);
            Click("Check");
        }
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void Ingredients_AnUnfriedOneCostsOneLifeOnce_ThreeLose()
    {
        Play("IngredientsGame");
        Ingredient[] bad = Object.FindObjectsOfType<Ingredient>().Where(x => x.ingredientType != Ingredient.Type.CAN_BE_FRIED).ToArray();
        Click(bad[0].gameObject);
        Click(bad[0].gameObject);
        Assert.Equal(2, Lives());
        Click(bad[1].gameObject);
        Click(bad[2].gameObject);
        Assert.Contains("die(0)", Heard());
    }

    [Fact]
    public void WasteCollect_AWrongBinCostsOneLifeUntilAnotherBin_ThreeLose()
    {
        Play("WasteCollectGame");
        // A paper picked first and then unpicked leaves eight plastic ones: the Paper bin is wrong.
        Click(Wastes(1)[0]);
        foreach (GameObject waste in Wastes(0).Take(8))
        {
            Click(waste);
        }
        Click(Wastes(1)[0]);
        Click("Paper bin");
        // A second press of the same wrong bin costs no life. Pressing the Organic bin in between
        // lets the Paper bin cost a life again.
        Click("Paper bin");
        Assert.Equal(2, Lives());
        Click("Organic bin");
        Click("Paper bin");
        Assert.Contains("die(0)", Heard());
    }

    #endregion

    [Fact]
    public void ClickableButton_HoverShowsItsOverTarget_LeavingHidesIt()
    {
        Play("FoundGLetterInWord");
        // Hovering Relisten shows its highlight, and hovering another button hides it again.
        Host.Hover(Find("Relisten"));
        Assert.Single(Shown("Relisten highlight"));
        Host.Hover(Find("Red"));
        Assert.Empty(Shown("Relisten highlight"));
    }

    [Fact]
    public void MouseLook_AimsAtTheMouseOrAnObject_ClampsAndSleeps()
    {
        new GameObject("Main Camera").AddComponent<Camera>();
        MouseLook look = new GameObject("Archer").AddComponent<MouseLook>();
        look.clamp = true;
        look.minAngle = -30;
        look.maxAngle = 45;
        // With the mouse at (0, 5, 0), the aim is expected to clamp to maxAngle, giving 45
        // degrees.
        Input.mousePosition = new Vector3(0, 5, 0);
        Engine.Step(0.1f);
        Assert.Equal(Quaternion.Euler(0, 0, 45), look.transform.rotation);
        // With AutoLook off, the mouse no longer drives the aim, and LookAtObject turns to a
        // target on +x, giving 0 degrees.
        look.AutoLook = false;
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(5, 0, 0);
        look.LookAtObject(target);
        Assert.Equal(Quaternion.Euler(0, 0, 0), look.transform.rotation);
        // While sleeping, LookAtCoord leaves the rotation unchanged.
        look.Sleep(1);
        Engine.Step(0.1f);
        look.LookAtCoord(new Vector3(0, -5, 0));
        Assert.True(look.IsSleeping);
        Assert.Equal(Quaternion.Euler(0, 0, 0), look.transform.rotation);
        look.WakeUp();
        // Once awake, a point straight below is expected to clamp to minAngle, giving -30 degrees.
        look.LookAtCoord(new Vector3(0, -5, 0));
        Assert.Equal(Quaternion.Euler(0, 0, -30), look.transform.rotation);
        // Sleep(0.5) ends by itself within a one-second step.
        look.Sleep(0.5f);
        Engine.Step(1);
        Assert.False(look.IsSleeping);
    }
}
