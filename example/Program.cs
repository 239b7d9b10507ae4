// Example: adds a diagnosis and a presentation linked to it, then lists the presentations for
// that diagnosis and for a search. Run it beside a dolphin.ini that points at a SQL Server (or at
// the stand-in, as the README shows).
using System;
using System.Collections.Generic;
using Imaging.SQL;

static class Program
{
    static int Main()
    {
        string stamp = DateTime.Now.ToString("HHmmss");

        Diagnosis diagnosis = new Diagnosis("", "Class II " + stamp, true);
        diagnosis.AddToDB();
        Console.WriteLine("added diagnosis:    " + diagnosis.Name);

        Presentation presentation = new Presentation();
        presentation.Name = "Headgear " + stamp;
        presentation.Keywords = "elastics wear";
        presentation.IsExternal = true;
        presentation.MovieFileRaw = "headgear.mp4";
        presentation.AddToDB();
        presentation.Diagnoses = new List<Diagnosis> { diagnosis };
        Console.WriteLine("added presentation: " + presentation.Name);

        diagnosis.LoadPresentations();
        Console.WriteLine("presentations for " + diagnosis.Name + ":");
        foreach (Presentation p in diagnosis.Presentations)
            Console.WriteLine("  " + p.Name + " (" + p.Keywords + ")");

        MoviesPresNoUI search = new MoviesPresNoUI();
        search.Search = "elastics";
        search.Load(true);
        Console.WriteLine("search \"elastics\":");
        foreach (Presentation p in search)
            Console.WriteLine("  " + p.Name);

        return diagnosis.Presentations.Count > 0 ? 0 : 1;
    }
}
