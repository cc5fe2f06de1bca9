/*
 * Describes start programs: numbered programs holding countdown slots and a list of light and horn
 * steps. A program built with a positive number gets ten countdowns numbered 0 to 9, while number
 * 0 or below gets none. The parameterless Program constructor leaves both collections null.
 */
using System;
using System.Collections.ObjectModel;
using evdaro.Communication;
using evdaro.Competition;

namespace QuariRex
{
  [Serializable]
  public class Program
  {
    public int Number { get; set; }
    public ObservableCollection<Countdown> Countdowns { get; set; }
    public ObservableCollection<Details> Details { get; set; }

    public Program()
    {
    }

    public Program(int number)
    {
      this.Number=number;
      Countdowns=new ObservableCollection<Countdown>();
      if(this.Number>0)
      {
        for(int i=0;i<10;i++)
          Countdowns.Add(new Countdown() { Number=i });
      }
      
      Details=new ObservableCollection<Details>();
    }

    /// <summary>
    /// Gives, for example, "P3 (text)", where the text is the translation of the key Program3Help.
    /// </summary>
    public string Name { get { return "P"+Number.ToString()+" ("+HelpText+ ")"; } }
    public override string ToString()
    {
      return Name;
    }

    /// <summary>
    /// Removes every step and resets each countdown to a new Time, keeping the countdown slots.
    /// </summary>
    internal void Clear()
    {
      Details.Clear();
      foreach(var c in Countdowns)
        c.Interval=new Time();
    }
    public string HelpText { get { return Translator.Translate(String.Format("Program{0}Help",Number)); } }
  }

  [Serializable]
  public class Countdown
  {
    public int Number { get; set; }
    public Time Interval { get; set; }

    public string Name { get { return "CD" + Number.ToString(); } }

    public Countdown()
    {

    }

    public override string ToString()
    {
      if(Interval==null)
        return Name;
      // An interval of 1 minute 5 seconds on countdown 2 gives "CD2 1:05"; a countdown without an
      // interval shows only its name.
      return Name+" "+Interval.Minutes.ToString()+":"+Interval.Seconds.ToString("00");
    }
  }

  /// <summary>
  /// One light and horn step of a program, shown by its seconds value alone.
  /// </summary>
  public class Details
  {
    public int Seconds { get; set; }
    public Lights Light { get; set; }
    public Horns Horn { get; set; }

    public override string ToString()
    {
      return Seconds.ToString();
    }

    public Details()
    {

    }
  }
}
