/*
 * Plain data holder for a meeting: a nature, a day string, and start and end times.
 */
namespace raltebex.Client.zoom
{
    using System;
    public class reunionzoom
    {
        public String? nature { get; set; }
        public String? jour { get; set; }
        public DateTime datedeb { get; set;}
        public DateTime datefin { get; set;}

    }

}
