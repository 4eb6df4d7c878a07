namespace AbcFun
{
#if WINDOWS || XBOX
    static class Program
    {

        static void Main(string[] args)
        {
            using (AbcGame game = new AbcGame())
            {
                game.Run();
            }
        }
    }
#endif
}
