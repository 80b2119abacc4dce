// NEEplayPage: the pages of the Eplay community view, as the int that EplayManager.ShowPage
// takes (its default page is 1).
public static class NEEplayPage
{
    public const int PAGE_MYBUDDIES = 2;
}
