// Plays the host's part: builds the game's scenes, then reads typed commands until the input ends
// or the game quits.
using System;
using UnityEngine;

Scenes.Start();
string line;
while (!Engine.QuitCalled && (line = Console.ReadLine()) != null)
{
    Scenes.Run(line);
}
