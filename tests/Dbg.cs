using UnityEngine;
using Xunit;
namespace Tests {
[Collection("Engine")]
public class Dbg {
  [Fact] public void D() {
    Engine.Reset();
    var go = Resources.Load<GameObject>("Client/Character/HeroBase");
    var h = go.GetComponent<HeroAttribute>();
    var c = Object.Instantiate(go);
    var h2 = c.GetComponent<HeroAttribute>();
    Assert.True(false, $"{h != null} {h?.attackValueAdd?.Length} {h2 != null} {h2?.attackValueAdd?.Length}");
  }
}}
