// Does the host's part: a bus with a child bus, and a GameObject that is destroyed midway.
using System;
using com.torvinex.eventbus;
using UnityEngine;
using Object = UnityEngine.Object;

var bus = new EventBus();
var child = new EventBus();
bus.AddChildBusListener(child);
var player = new GameObject();

bus.AddListener<Damage>(d => Console.WriteLine($"player listener got Damage {d.Amount}"), player);
bus.AddOneShotListener<Score>(s => Console.WriteLine($"one-shot listener got Score {s.Points}"));
child.AddListener<Damage>(d => Console.WriteLine($"child bus listener got Damage {d.Amount}"));

bus.Fire(new Damage { Amount = 5 });
bus.Fire(new Score { Points = 10 });
bus.Fire(new Score { Points = 20 });
Console.WriteLine("destroying the player GameObject");
Object.Destroy(player);
bus.Fire(new Damage { Amount = 7 });

struct Damage { public int Amount; }
struct Score { public int Points; }
