namespace com.jalletix.prog
{
    public class StylePage
    {
        public string ColorFont { get; set; }
        public string ColorFoneKey { get; set; }
        public string ColorBackground { get; set; }
        public string FontName { get; set; }
        public double WidthStr { get; set; }
    }
}
