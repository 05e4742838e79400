#region

using System;
using System.Collections.Generic;
using Cricket.Main.GameObject;
using Cricket.Utility.Maths;

#endregion

namespace Cricket.Main {
    public partial class GameStateDeliver : GameState {
        /// <summary>
        /// Re-steers outfield fielders each tick, then the keeper (index 9) and the bowler (index
        /// 10). Only those whose chase is accepted get an entry set to true in attacked.
        /// </summary>
        private void Readjust(float ms) {
            // todas os players que nao o kepper
            for (var i = 0; i < parent.Fielders; i++) {
                var fielder = parent.Fielder[i];
                // esta nomeado ?
                if (i == nominated && i != boundaryNominated && !fielder.Moving) {
                    // o objetivo esta dentro do limite do boudary ?
                    if (IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.51f, parent.PitchDescription.BoundarySizeH * 0.51f, ppr.X, ppr.Y)) {
                        // ok, corremos para la
                        if (!attacked.ContainsKey(fielder.Name)) {
                            attacked.Add(fielder.Name, true);
                        } else {
                            attacked[fielder.Name] = true;
                        }
                        // The nominated fielder keeps its run while the target ppr stays within
                        // 0.51 of the boundary size. If ppr leaves that zone, nomination is
                        // dropped and the fielder falls through to the checks below.
                        continue;
                    }
                    // os objetivos saiu do limite
                    nominated = -1;
                }
                // se e nomeado pela segunda vez para o lado do boundary
                // entao deve se movimentar enquanto houver necessidade
                if (i == boundaryNominated || !IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.75f, parent.PitchDescription.BoundarySizeH * 0.75f, ppr.X, ppr.Y)) {
                    // A fielder in a dive animation is never redirected.
                    if (fielder.Animation.IndexOf("div") == -1) {
                        var obj = FindBestOne(ms, i);
                        // Only indices 0 to 8 are accepted. The keeper (9) and bowler (10) are
                        // handled after the loop, and -1 means no candidate.
                        if (obj != null && obj.Index != -1 && obj.Index < 9) {
                            // Targets are flattened to ground level before moving.
                            obj.Point.Z = 0.0f;
                            fielder.MoveTo(lastMS, obj.Point, PlayerDescriptionManager.Instance.List[fielder.Name].FieldSpeed * (1.0f + GetSpeed), parent.Mode);
                            // The boundary nomination is consumed once it yields a move, so it
                            // applies to a single redirect.
                            boundaryNominated = -1;
                            continue;
                        }
                    }
                }
                // verifica se onde esta indo, nao pode chegar mais rapido do que a bola
                if (fielder.Animation.IndexOf("div") == -1 && fielder.Moving && fielder.Target != null) {
                    if (IsPointInsideEllipse(fielder.Position.X, fielder.Position.Y, parent.PitchDescription.BoundarySizeW * 0.51f, parent.PitchDescription.BoundarySizeH * 0.51f, ppr.X, ppr.Y)) {
                        var b1 = ppr;
                        var w1 = fielder.Target.Sub(b1).Length();
                        var b2 = Ball.Instance.Position.Copy();
                        b2.Z = 0.0f;
                        var w2 = b2.Sub(b1).Length();
                        var w3 = fielder.Position.Sub(b1).Length();
                        // realmente esta indo para o lugar errado, o lugar de destino esta mais longe que a bola
                        if (w2 > w1 || w2 > w3) {
                            var obj = FindBestOne(ms, i);
                            // se for um melhor caminho, move ele, se nao deixa so ele em paz
                            if (obj != null && obj.Index != -1 && obj.Index < 9) {
                                obj.Point.Z = 0.0f;
                                fielder.MoveTo(lastMS, obj.Point, PlayerDescriptionManager.Instance.List[fielder.Name].FieldSpeed * (1.0f + GetSpeed), parent.Mode);
                            } else {
                                // vamos para lá
                                if (!attacked.ContainsKey(fielder.Name)) {
                                    attacked.Add(fielder.Name, true);
                                } else {
                                    attacked[fielder.Name] = true;
                                }
                            }
                        }
                    }
                }
            }
            // se o fielder for o kepper e ele estiver saindo da area do wicket
            if (nominated == 9 && parent.WicketKeeper.Animation.IndexOf("div") == -1) {
                // The keeper chases only if FindBestOne picks the keeper itself.
                var b1 = parent.WicketKeeper.Target.Sub(pp).Length();
                var b2 = Ball.Instance.Position.Copy();
                b2.Z = 0.0f;
                var w = b2.Sub(pp).Length();
                if (w > b1 || !parent.WicketKeeper.Moving) {
                    var objW = FindBestOne(ms, nominated);
                    if (objW != null && objW.Index == nominated) {
                        if (!attacked.ContainsKey(parent.WicketKeeper.Name)) {
                            attacked.Add(parent.WicketKeeper.Name, true);
                        } else {
                            attacked[parent.WicketKeeper.Name] = true;
                        }
                    }
                }
            }
            // The bowler is checked when nominated or when already marked as attacking, so a chase
            // that has started keeps being re-evaluated.
            if (nominated == 10 || attacked.ContainsKey(parent.Bowler.Name) && attacked[parent.Bowler.Name]) {
                if (parent.Bowler.Animation.IndexOf("div") == -1) {
                    var b1 = parent.Bowler.Target.Sub(pp).Length();
                    var b2 = Ball.Instance.Position.Copy();
                    b2.Z = 0.0f;
                    var w = b2.Sub(pp).Length();
                    if (w > b1 || !parent.Bowler.Moving) {
                        // ok, corremos para la
                        if (!attacked.ContainsKey(parent.Bowler.Name)) {
                            attacked.Add(parent.Bowler.Name, true);
                        } else {
                            attacked[parent.Bowler.Name] = true;
                        }
                    }
                }
            }
        }
    }
}
