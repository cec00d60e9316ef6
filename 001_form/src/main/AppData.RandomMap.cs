/*
 * Gathers several helpers for the app's shared data object. A cash-box prize is picked at random
 * from a weight table chosen by rank, and the resulting item's amount and quality are then
 * adjusted. A stage map is built on a grid whose even rows hold cells and whose odd rows hold
 * vertical links between them: cells are placed, then joined, then measured with a breadth-first
 * distance map, then checked, then cropped. Play points are totalled from save data in four
 * categories. The remaining members draw gradient boxes, look up open forms, switch image resource
 * sets, keep a string table and load shape data from a record archive.
 */
using System;

namespace main
{
    public partial class AppData : bririlin.unity.ui.SaveRecorder
    {
		/// <summary>
		/// Each rank row lists entries of the form {type, weight, category flag, min quality, max
		/// quality, percent}, and short entries fall back to defaults below. Rank must be 0 to 4,
		/// or the CB_PRIZE lookup throws.
		/// </summary>
		public game.DataPack MakeCashBoxItem(int rank)
		{
			game.DataPack res = null;
			// The loop always exits after one pass because of the unconditional break at the end
			// of the body, so its 1000 does not act as a retry count here.
			for(int retryMax = 1000;0 < retryMax;--retryMax){
			int [][][] CB_PRIZE =
				new int [][][]{
					//ランク0ヶ
					new int [][]{
						new int []{-3, 0},
						new int []{-9, 5},
						new int []{-10, 0, 0},
						new int []{-2, 0, 0, 0, 0},
						new int []{-4, 0, 0, 0, 0},
						new int []{-6, 75, 0, 0, 0, 50},
						new int []{-7, 20, 0, 0, 0, 50},
						new int []{-8, 0, 0, 0, 0, 50},
					},
					//ランク1ヶ
					new int [][]{
						new int []{-3, 5},
						new int []{-9, 5},
						new int []{-10, 20, 0},
						new int []{-2, 40, 0, 0, 1},
						new int []{-4, 0, 0, 0, 0},
						new int []{-6, 0, 0, 0, 0, 100},
						new int []{-7, 20, 0, 0, 0, 100},
						new int []{-8, 0, 0, 0, 0, 50},
					},
					//ランク2ヶ
					new int [][]{
						new int []{-3, 25},
						new int []{-9, 5},
						new int []{-10, 0, 0},
						new int []{-2, 25, 0, 0, 1},
						new int []{-4, 40, 0, 0, 1},
						new int []{-6, 0, 0, 0, 0, 200},
						new int []{-7, 5, 0, 0, 0, 200},
						new int []{-8, 0, 0, 0, 0, 50},
					},
					//ランク3ヶ
					new int [][]{
						new int []{-3, 20},
						new int []{-9, 5},
						new int []{-10, 20, 1},
						new int []{-2, 20, 0, 1, 2},
						new int []{-4, 30, 0, 1, 3},
						new int []{-6, 0, 0, 0, 0, 300},
						new int []{-7, 5, 0, 0, 0, 300},
						new int []{-8, 0, 0, 0, 0, 300},
					},
					//ランク4ヶ
					new int [][]{
						new int []{-3, 0},
						new int []{-9, 0},
						new int []{-10, 20, 1},
						new int []{-2, 40, 1, 1, 2},
						new int []{-4, 40, 1, 1, 3},
						new int []{-6, 0, 0, 0, 0, 400},
						new int []{-7, 0, 0, 0, 0, 400},
						new int []{-8, 0, 0, 0, 0, 400},
					},
				};
				var prizes = CB_PRIZE[rank];
				int total = 0;
                // Sums the weights. For example, rank 0 gives 0+5+0+0+0+75+20+0 = 100, and rank 1
                // gives 90.
                for(int i = 0, n = prizes.Length;i < n;++i)
					total += prizes[i][1];
				{
					// Walks a cumulative weight. The first entry whose running total passes r
					// wins, so zero-weight entries never win. For example, with rank 0 and r = 50
					// the running totals are 0, 5, 5, 5, 5, 80, so the -6 entry is picked.
					int r = Util.Random(total);
					total = 0;
					for(int i = 0, n = prizes.Length;i < n;++i){
						int [] prize = prizes[i];
						total += prize[1];
						if(r < total){
							int type = prize[0];
							// Entries that stop early take category 0, min 0, max 0 and percent
							// 100, so a two-value entry is used unscaled and unclamped.
							int category = 2 < prize.Length ? prize[2] : 0;
							int percent = 5 < prize.Length ? prize[5] : 100;
							int min = 3 < prize.Length ? prize[3] : 0;
							int max = 4 < prize.Length ? prize[4] : 0;
							// If no item can be made, the loop breaks and the method returns null.
							res = MakeRandomItem(type, 1, -1, category > 0, null);
							if(res == null)break;
							// Only amounts above 1 are scaled, and the result is kept at 1 or
							// more. For example, 300 at 50 percent gives 150, and 3 at 20 percent
							// gives 0, which is raised to 1.
							if(res.opt_[0] > 1)
								res.opt_[0] = ClampMin(res.opt_[0] * percent / 100, 1);
							// For type 10, the item quality is pulled into [min, max], and
							// category 5 amounts are rounded down to a multiple of 50, so 149
							// becomes 100.
							if(res.type_ == 10){
								game.Item o = res.GetItem();
                                if(o.GetQuality() < min)o.SetQuality(min);
								else if(o.GetQuality() > max)o.SetQuality(max);
								if(o.GetCategoryId() == 5)
								res.opt_[0] = res.opt_[0] / 50 * 50;
							}
							else if(res.type_ == 0){
								// For type 0, the parts quality gets the same [min, max] clamp.
								game.Parts o = res.GetParts();
								if(o.quality_ < min)o.SetQuality(min);
								else if(o.quality_ > max)o.SetQuality(max);
							}
							break;
                        }
					}
				}
				break;
			}
			return res;
		}
		// ランダムなステージマップを作る
		public int [][] CreateRandomMap(int width, int height,
				int topography,		// TOPOGRAPHY_NORMAL, TOPOGRAPHY_CURVE, TOPOGRAPHY_STRAIGHT
				int [] info			// info[0]->ステージの移動距離[Out], info[1]->ステージ上存在するセルの数[Out]
				)
		{
			// The grid has height rows and width columns. Even rows are stage rows, and an odd row
			// cell joins the even rows above and below it. Every failed check returns null, so
			// callers must handle a null map.
			const int CELL_NON = -1;
			const int CELL_NORMAL = 0;
			const int CELL_START = 1;
			const int CELL_GOAL = 2;
			// マス配置
			int [][] cells = java.util.JTool.MakeArray<int[][]>(new int[]{ height, width });
			Util.ArrayInit(cells, CELL_NON);
			// フィールドのセル数
			int columns = width;
			int rows    = (height + 1) / 2;
			int [] locks = new int[height];
			// Phase one decides how many cells each column gets. The count starts at 1, and each
			// further even row adds one with a 1-in-6 chance for straight maps or a 1-in-10 chance
			// otherwise. Column 0 is forced to one cell, and later phases only write from column 1
			// on, so that cell becomes the start.
			for(int j = 0;j < columns;++j){
				// 列のセルの数
				int num = 1;
				for(int i = 2;i < height;i += 2){
					if(topography == TOPOGRAPHY_STRAIGHT){
						if(Util.Random(6) == 0)++ num;
					}
					else{
						if(Util.Random(10) == 0)++ num;
					}
				}
				if(j == 0)num = 1;
                // 突出率
                int [] rate = new int [height];
				// Weights each even row by skip, the length of the occupied run to its left,
				// capped at 10. Odd rows keep weight 0, so they never get a cell here. Normal maps
				// stop extending at skip 6 and curve maps at skip 2. Straight maps favour runs
				// with 1000 for skip 1 to 7, then 750 at 8 and 250 at 10, while skip 0 stays 100.
				for(int i = 0;i < height;++i){
					if(i % 2 == 1)
						continue;
					// セルまでスキップする数
					int skip = 0;
					for(int k = j - 1;k >= 0 && skip < 10;--k){
						if(cells[i][k] != CELL_NON || 0 <= k - 1 && cells[i][k - 1] != CELL_NON){
							++ skip;
						}
						else{
							break;
						}
					}
					rate[i] = 100;
					if(topography == TOPOGRAPHY_NORMAL && skip >= 6){
						rate[i] = 0;
					}
					if(topography == TOPOGRAPHY_CURVE && skip >= 2){
						rate[i] = 0;
					}
					if(topography == TOPOGRAPHY_STRAIGHT){
						if(1 <= skip && skip <= 7)rate[i] = 1000;
						if(7 < skip)rate[i] = 1000 - (skip - 7) * 250;
					}
				}
                // Draws up to num distinct rows by weight and zeroes each chosen row's weight. If
                // every weight is 0 the column stays empty, and the map fails below.
                java.util.Vector sels = new java.util.Vector();
                for(int i = 0;i < num;++i){
                    int total = 0;
                    for(int k = 0;k < rate.Length;++k){
                        total += rate[k];
                    }
                    if(total <= 0)break;
                    int r = Util.Random(total);
                    total = 0;
                    int id = -1;
                    for(int k = 0;k < rate.Length;++k){
                        total += rate[k];
                        if(r < total){
                            id = k;
                            break;
                        }
                    }
                    if(id == -1)break;
                    rate[id] = 0;
                    cells[id][j] = CELL_NORMAL;
                    sels.AddElement(new java.lang.JInteger(id));
                }
                if(sels.Size() == 0)
                    return null;
            }
			// no2. マス接続＆閉鎖配置
			for(int j = 1;j < columns;++j){
				java.util.Vector conns = new java.util.Vector();
				java.util.Vector rates = new java.util.Vector();
				for(int i = 0;i < height;i += 2){
					// 同じ列に接続出来る
					if(
					   (0 <= j - 1 && cells[i][j - 1] != CELL_NON && j + 1 < columns && cells[i][j + 1] != CELL_NON) ||
					   (0 <= j - 1 && cells[i][j - 1] != CELL_NON && cells[i][j] != CELL_NON && Util.Random(2) == 0)
                    ){
						int rate = 100;
						int skip = 0;
						for(int k = j - 1;k >= 0;--k){
							if(cells[i][k] != CELL_NON){
								++ skip;
							}
							else{
								break;
							}
						}
						for(int k = j + 1;k < columns;++k){
							if(cells[i][k] != CELL_NON){
								++ skip;
							}
							else{
								break;
							}
						}
						if(topography == TOPOGRAPHY_NORMAL && skip >= 6){
							rate = 100 - (skip - 6) * 35;
						}
						if(topography == TOPOGRAPHY_CURVE && skip >= 2){
							rate = 100 - (skip - 2) * 35;
						}
						if(topography == TOPOGRAPHY_STRAIGHT && skip < 6){
							rate = 200;
						}
						if(rate > 0){
							conns.AddElement(new int[]{ i });
							rates.AddElement(new java.lang.JInteger(rate));
                        }
					}
					// Spans from row i to the first later even row k that has a cell in or beside
					// this column. A span is rejected if any odd row between them already touches
					// the column. Its weight is the lowest per-row weight, and the first valid k
					// ends the search.
					if(
					   (0 <= j - 1 && cells[i][j - 1] != CELL_NON) ||
					   (j + 1 < columns && cells[i][j + 1] != CELL_NON) ||
					   (cells[i][j] != CELL_NON)
					){
						for(int k = i + 2;k < height;k += 2){
							if(
							   (0 <= j - 1 && cells[k][j - 1] != CELL_NON) ||
							   (j + 1 < columns && cells[k][j + 1] != CELL_NON) ||
							   (cells[k][j] != CELL_NON)
							){
								bool enabled = true;
								int rate = 100;
								java.util.Vector sels = new java.util.Vector();
								for(int l = i;l <= k;++l){
									if(l % 2 == 1){
										if(
										   (0 <= j - 1 && cells[l][j - 1] != CELL_NON) ||
										   (j + 1 < columns && cells[l][j + 1] != CELL_NON) ||
										   (cells[l][j] != CELL_NON)
										){
											enabled = false;
                                        }
                                    }
                                    if(!enabled)
                                        break;
                                    int r = 100;
									int skip = 0;
									for(int m = j - 1;m >= 0;--m){
										if(cells[l][m] != CELL_NON){
											++ skip;
										}
										else{
											break;
										}
									}
									for(int m = j + 1;m < columns;++m){
										if(cells[l][m] != CELL_NON){
											++ skip;
										}
										else{
											break;
										}
									}
									if(topography == TOPOGRAPHY_NORMAL && skip >= 6){
										r = 100 - (skip - 6) * 35;
									}
									if(topography == TOPOGRAPHY_CURVE && skip >= 2){
										r = 100 - (skip - 2) * 35;
									}
									if(topography == TOPOGRAPHY_STRAIGHT && skip < 6){
										r = 200;
									}
									if(rate > r)rate = r;
									sels.AddElement(new java.lang.JInteger(l));
								}
								if(enabled && rate > 0){
									conns.AddElement(Util.IntegerVectorToIntAry(sels));
									rates.AddElement(new java.lang.JInteger(rate));
									break;
                                }
                            }
                        }
                    }
                }
                if(conns.Size() == 0)
                    continue;
                // num is then fixed to 1, so each column gets exactly one weighted pick. Every
                // stored weight is positive, so total is above 0 and id is always found.
                int num = 1 + Util.Random(conns.Size());
                num = 1;
                for(int i = 0;i < num && conns.Size() > 0;++i){
                    int total = 0;
                    for(int k = 0;k < rates.Size();++k){
                        total += ((java.lang.JInteger)rates.ElementAt(k)).IntValue();
                    }
                    int id = -1;
                    int r = Util.Random(total);
                    total = 0;
                    for(int k = 0;k < rates.Size();++k){
                        total += ((java.lang.JInteger)rates.ElementAt(k)).IntValue();
                        if(r < total){
                            id = k;
                            break;
                        }
                    }
                    int [] conn = (int [])conns.ElementAt(id);
                    conns.RemoveElementAt(id);
                    rates.RemoveElementAt(id);
                    // Filling every row of the chosen span, odd ones included, is what creates the
                    // vertical link.
                    for(int k = 0;k < conn.Length;++k){
                        int l = conn[k];
                        if(cells[l][j] == CELL_NON){
						    cells[l][j] = CELL_NORMAL;
                        }
                    }
                }
			}
			// 0列目の縦のマス
			int cj = -1;
			// Finds the single column-0 cell that phase one placed and marks it as the start.
			for(int k = 0;k < height;k += 2){
				if(cells[k][0] != CELL_NON){
					cj = k;
					break;
				}
			}
			// エラー対策
			if(cj == -1)
				return null;
			cells[cj][0] = CELL_START;
			// cellsに沿った距離マップ
			int [][] dists = MakeDistMap(cells, 0, cj, width, height);
			// スタート地点からゴール地点までの距離がほかの通路より長くなるように修正
			for(int i = 1;i < columns - 1;++i){
				// Phase three works on each inner column. It collects gaps whose filling would
				// join a cell reached from the start to one that is not reached. These are
				// horizontal gaps in even rows and vertical gaps in odd rows with empty sides. It
				// fills one gap, weighted by run length like phase two, with odd-row gaps kept at
				// 100.
				java.util.Vector sels = new java.util.Vector();
				// 横通路
				for(int k = 0;k < height;k += 2){
					if(
						cells[k][i] == CELL_NON &&
						cells[k][i - 1] != CELL_NON &&
						cells[k][i + 1] != CELL_NON
                    ){
						if((dists[k][i - 1] != -1 && dists[k][i + 1] == -1) || 
							(dists[k][i - 1] == -1 && dists[k][i + 1] != -1)
						){
							sels.AddElement(new int[]{ i, k });
						}
					}
				}
				// 縦通路
				for(int k = 1;k < height;k += 2){
					if(
					   cells[k][i] == CELL_NON &&
					   cells[k][i - 1] == CELL_NON &&
					   cells[k][i + 1] == CELL_NON &&
					   cells[k - 1][i] != CELL_NON &&
					   cells[k + 1][i] != CELL_NON
					){
						if((dists[k - 1][i] != -1 && dists[k + 1][i] == -1) || 
							(dists[k - 1][i] == -1 && dists[k + 1][i] != -1)
						){
							sels.AddElement(new int[]{ i, k });
                        }
                    }
                }
                if(sels.Size() == 0)
                    continue;

				int [] rates = new int[sels.Size()];
				for(int k = 0;k < rates.Length;++k){
					rates[k] = 100;
                    int [] sel = (int [])sels.ElementAt(k);
                    if(sel[1] % 2 == 1)
                        continue;
                    int skip = 0;
                    int rate = 100;
                    for(int j = sel[0] - 1;j >= 0;--j){
                        if(cells[sel[1]][j] != CELL_NON){
                            ++ skip;
                        }
                        else{
                            break;
                        }
                    }
                    for(int j = sel[0] + 1;j < columns;++j){
                        if(cells[sel[1]][j] != CELL_NON){
                            ++ skip;
                        }
                        else{
                            break;
                        }
                    }
                    if(topography == TOPOGRAPHY_NORMAL && skip >= 6){
                        rate = 100 - (skip - 6) * 35;
                    }
                    if(topography == TOPOGRAPHY_CURVE && skip >= 2){
                        rate = 100 - (skip - 2) * 35;
                    }
                    if(topography == TOPOGRAPHY_STRAIGHT && skip < 6){
                        rate = 200;
                    }
					// A floor of 1 keeps every gap choosable even when its run is long.
					if(rate <= 0)rate = 1;
					rates[k] = rate;
				}
				int total = 0;
                for(int j = 0;j < rates.Length;++j){
                    total += rates[j];
                }
                int r = Util.Random(total);
				total = 0;
				int id = -1;
                for(int j = 0;j < rates.Length;++j){
                    total += rates[j];
                    if(r < total){
                        id = j;
						break;
                    }
                }
				int [] chosen = (int [])sels.ElementAt(id);
				cells[chosen[1]][chosen[0]] = CELL_NORMAL;
				// Distances are recomputed so that later columns see the cells just joined.
				dists = MakeDistMap(cells, 0, cj, width, height);
			}
			// ゴール地点の前マスに挟まれている通路がなければ失敗
			bool linkedGoal = false;
			// Fails unless some even row is reached in the last or second-to-last column.
			for(int i = 0;i < height;i += 2){
				if(dists[i][columns - 1] != -1 || dists[i][columns - 2] != -1){
					linkedGoal = true;
					break;
                }
			}
			if(!linkedGoal)
				return null;
			// 距離が最大になるマスをゴールにする
			// 着ラインが通っている地点で最大移動距離（セルの距離）
			int MaxDist = 0;
			// 各列の着ラインが通っているマスの数
			int [] colCount = new int [height];
			int selCells = 0;
			// Clears every cell not reached from the start. It also records the greatest distance,
			// the count of reached cells including link cells, and a reached-cell count per row
			// despite the name colCount.
			for(int i = 0;i < dists.Length;++i){
				for(int j = 0;j < dists[i].Length;++j){
					if(dists[i][j] == -1){
						cells[i][j] = CELL_NON;
					}
					else{
						if(MaxDist < dists[i][j])MaxDist = dists[i][j];
						++ selCells;
						++ colCount[i];
					}
                }
            }
            if(MaxDist <= 0)
                return null;
			float selRate = 0.7f;	// 通路の生成の仕方によっては、異様に込み入ったステージが出来上がる。
									// 対策として、この値以上に通路の部分が広ければNGにする。
			if(topography == TOPOGRAPHY_NORMAL)
				selRate = 0.55f;
			// Rejects maps that are too dense. For example, with width 10 and height 9 the
			// capacity is 10*10/2 + 10*8/2/2 = 70, so the map fails at 49 reached cells, or at
			// 38.5 for normal maps.
			if(selCells >= (columns * (height + 1) / 2 + columns * (height - 1) / 2 / 2) * selRate)
				return null;
			// 3マス以上の縦の長さがなければNG
			int count = 0;
			// Requires reached cells in at least two even rows.
			for(int i = 0;i < height;i += 2){
				if(colCount[i] > 0)
					++ count;
			}
			if(count <= 1)
				return null;
			// ゴールのマス目選択
			java.util.Vector vGoal = new java.util.Vector();
			// For each even row, the scan runs right to left with a strict comparison, so ties
			// keep the rightmost index. The row's best cell becomes a goal candidate when it is
			// within height of the greatest distance or sits in the last two columns, and when it
			// has exactly one occupied neighbour under DIRECT1.
			for(int j = 0;j < height;j += 2){
				int tmpMaxDist = 0;
				int tmpMaxDistIndex = 0;
				for(int i = columns - 1;i >= 0;--i){
					if(tmpMaxDist < dists[j][i]){
						tmpMaxDist = dists[j][i];
						tmpMaxDistIndex = i;
					}
				}
				if(MaxDist - height <= tmpMaxDist || columns - 2 <= tmpMaxDistIndex){
					// 四方どこにも行かないマス以外から候補を選出
					int neighbours = 0;
                    for(int i = 0;i < DIRECT1.Length;++i){
                        int x = tmpMaxDistIndex + DIRECT1[i][0];
						int y = j + DIRECT1[i][1];
                        if(0 <= x && x < columns && 0 <= y && y < height && cells[y][x] != CELL_NON){
                            ++ neighbours;
                        }
                    }
					if(neighbours == 1){
						vGoal.AddElement(new int []{ tmpMaxDistIndex, j });
                    }
                }
            }
            if(vGoal.Size() == 0)
                return null;
			// ゴール地点を選ぶ
			int goalIndex = Util.Random(vGoal.Size());
			int [] goal = (int [])vGoal.ElementAt(goalIndex);
			// 各セルが指定した値に初期化されるので、選ばれたゴールのみ戻す
			cells[goal[1]][goal[0]] = CELL_GOAL;
			// 各フィールドごとの最大距離
			int maxDist = dists[goal[1]][goal[0]];
			// Goals closer than 5 steps to the start fail.
			if(maxDist < 5)
				return null;
			// 生成したマップを返す時に、
			// ・制限事項のチェック
			// ・ステージ情報を出力する
			if(info != null){
				info[0] = maxDist;
				info[1] = selCells;
			}
			// ステージの一番左端と右端を調べて、出力情報を整える
			int leftEdge	= int.MaxValue;
			int topEdge	= int.MaxValue;
			int rightEdge  = int.MinValue;
			int bottomEdge = int.MinValue;
			for (int i = 0; i < cells.Length; i++) {
				for (int j = 0; j < cells[i].Length; j++) {
					if (cells[i][j] != CELL_NON) {
						if (j < leftEdge)		leftEdge		= j;
						if (i < topEdge)		topEdge		= i;
						if (j > rightEdge)	rightEdge	= j;
						if (i > bottomEdge)	bottomEdge	= i;
					}
				}
			}
			int [][] tmpCells = java.util.JTool.MakeArray<int[][]>(new int[]{ bottomEdge - topEdge + 1, rightEdge - leftEdge + 1 });
			for (int i = 0; i < tmpCells.Length; i++) {
				for (int j = 0; j < tmpCells[i].Length; j++) {
					tmpCells[i][j] = cells[topEdge + i][leftEdge + j];
				}
			}
			cells = tmpCells;
			return cells;
		}

		// cellsに沿った距離を測って、(startX, startY)に対して距離マップを返す
		private int [][] MakeDistMap(int [][] cells, int startX, int startY, int width, int height)
		{
			// Cells that are unreached or empty keep -1.
			int [][] dists = new int[height][];
			for (int i = 0; i < dists.Length; i++) {
				dists[i] = new int[width];
				for (int j = 0; j < dists[i].Length; j++) {
					dists[i][j] = -1;
				}
			}
			// Breadth-first search over the DIRECT1 offsets using a first-in, first-out queue, so
			// the first value written to a cell is its smallest step count. Every step adds one,
			// link cells included, so moving between two even rows costs 2. The start position
			// must lie inside the grid.
			java.util.Vector que = new java.util.Vector();
			que.AddElement(new int[]{ startX, startY });
			dists[startY][startX] = 0;
			while (que.Size() > 0) {
				int [] item = (int[])que.FirstElement();	que.RemoveElementAt(0);
				for (int i = 0; i < DIRECT1.Length; i++) {
					int x = item[0] + DIRECT1[i][0];
					int y = item[1] + DIRECT1[i][1];
					if (x < 0 || x >= width || y < 0 || y >= height)
						continue;
					if (dists[y][x] != -1)
						continue;
					int cell = cells[y][x];
					if (cell == -1)	// Non
						continue;
					int dist = dists[item[1]][item[0]];
					if (cell != -1) {	// Non
						++ dist;
					}
					dists[y][x] = dist;
					que.AddElement(new int[]{ x, y });
				}
			}
			return dists;
		}
		public long GetPlayPoint()
		{
			// Reuses one cached 4-by-2 buffer so that repeated calls do not allocate a new array.
			if (getPlayPointDetails_tmp == null) {
				// type, [hoge, point]
				getPlayPointDetails_tmp = java.util.JTool.MakeArray<long[][]>(new int[]{ 4, 2 });
			}
			// The total is the sum of column 1, the points, across all four categories.
			long [][] details = GetPlayPointDetails(getPlayPointDetails_tmp);
			long pts = 0;
			for (int i = 0; i < details.Length; i++) {
				pts += details[i][1];
			}
			return pts;
		}
		public long [][] GetPlayPointDetails()
		{
			// Passing null makes the helper allocate a fresh array for the caller to keep.
			return GetPlayPointDetails(null);
		}
		private long [][] GetPlayPointDetails(long [][] details)
		{
			if (details == null) {
				// type, [hoge, point]
				details = java.util.JTool.MakeArray<long[][]>(new int[]{ 4, 2 });
			}
			// Rows are cleared first because the cached buffer still holds the previous values.
			// Rows past index 3 stay 0.
			Util.ArrayInit(details, 0L);
			for (int i = 0; i < details.Length; i++) {
				long pointBase = 0;
				long points   = 0;
				if (i == 0) {		// 戦闘レベル
					// For example, level 3 gives (3-1)*2000 = 4000 points, and level 1 gives 0.
					pointBase = save_.ints[24];
					// 戦闘lvを2000点刻みで、
					// 戦闘lv 1 -> 0
					// 戦闘lv 2 -> 2000
					// 戦闘lv 3 -> 4000
					// といった感じで換算
					points    = (pointBase - 1) * 2000;
				}
				else if (i == 1) {	// 総設計カウント
					// The count is divided by 20 with integer division, so 4150 gives 207 points.
					// The clamp keeps the result from going below 0.
					pointBase = save_.lngs[1];
					// 20で割った数字がそのままポイント換算
					points    = ClampMin(pointBase / 20, 0L);
				}
				else if (i == 2) {	// 着せ替え種類
					// Adds up acquireRank_ over the non-null decoration entries, at 25000 points
					// each.
					for (int k = 0; k < decorationData_.Length; k++) {
						data.DecorationData decoData = decorationData_[k];
						if (decoData != null) {
							pointBase += decoData.acquireRank_;
						}
					}
					points    = pointBase * 25000;
				}
				else if (i == 3) {	// ステージ攻略
					// Counts the stages, reached through each area's stage list, whose state_ is 2
					// or 3.
					for (int k = 0; k < areaData_.Length; k++) {
						data.AreaData area = areaData_[k];
						if (area == null) continue;
						for (int j = 0; j < area.stages_.Length; j++) {
							data.StageData stage = stageData_[area.stages_[j]];
							if (stage != null) {
								// キラキラランク
								if (stage.state_ == 2 ||
									stage.state_ == 3) {
									++ pointBase;
								}
							}
						}
					}
					// キラキラC以上獲得を5000P換算
					points    = pointBase * 5000;
				}
				details[i][0] = pointBase;
				details[i][1] = points;
			}
			return details;
		}
        public static void FillRect(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int [] startColor, int [] endColor, int step)
        {
            // Drawing is skipped when the size is zero or negative or a color is missing. Colors
            // need at least three components.
            if (w <= 0 || h <= 0)
                return;
            if (startColor == null || endColor == null)
                return;
            // Weak drawing devices get a flat fill in the end color instead of bands.
            if (bririlin.unity.native.KairoPlugin.IsWeakDrawDevice()) {
                g.SetColor(endColor[0], endColor[1], endColor[2]);
                g.FillRect(x, y, w, h);
                return;
            }
            if (step <= 0) step = 1;
            int r = 0;
            int G = 0;
            int B = 0;
            // Paints bands of step rows, each at p percent of the way between the two colors. For
            // example, with h = 10 and step = 3, bands start at rows 0, 3 and 6 with p = 0, 30 and
            // 60, and the single leftover row 9 reuses the last color.
            for (int i = 0; i + step <= h; i += step) {
                int p = i * 100 / h;
                r = startColor[0] + (endColor[0] - startColor[0]) * p / 100;
                G = startColor[1] + (endColor[1] - startColor[1]) * p / 100;
                B = startColor[2] + (endColor[2] - startColor[2]) * p / 100;
                g.SetColor(r, G, B);
                g.FillRect(x, y + i, w, step);
            }
            if (h % step != 0) {
                g.SetColor(r, G, B);
                g.FillRect(x, y + h - h % step, w, h % step);
            }
        }
        public static void DrawGradationBox(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int [] topColor, int [] bottomColor)
        {
            // This overload uses the blue border entry.
            DrawGradationBox(g, x, y, w, h, INFO_BAR_COLOR_BLUE, topColor, bottomColor);
        }
        public static void DrawGradationBox(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int colorType, int [] topColor, int [] bottomColor)
        {
            // The gradient is inset by 2 and drawn in 2-row bands. Then a border from the color
            // table is drawn on the edge, and a second light border is drawn one pixel in. The
            // clamps keep small boxes from getting negative sizes.
            int w2 = ClampMin(w - 4, 0);
            int h2 = ClampMin(h - 4, 0);
            FillRect(g, x + 2, y + 2, w2, h2, topColor, bottomColor, 2);

            w2 = ClampMin(w - 1, 0);
            h2 = ClampMin(h - 1, 0);
            g.SetColor(DEF_INFO_BAR_BORDER_COLORS[colorType]);
            g.DrawRect(x, y, w2, h2);
            w2 = ClampMin(w - 1 - 2, 0);
            h2 = ClampMin(h - 1 - 2, 0);
            g.SetColor(200, 245, 255);
            g.DrawRect(x + 1, y + 1, w2, h2);
        }
        public static void DrawGradationBox2(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int borderColor, int [][] colors)
        {
            // Fills one pixel inside the edge in 3-row bands from colors[0] to colors[1], then
            // draws a single border.
            FillRect(g, x + 1, y + 1, w - 2, h - 2, colors[0], colors[1], 3);

            g.SetColor(borderColor);
            g.DrawRect(x, y, w - 1, h - 1);
		}
		public static void DrawGradationBox3(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int [][][] colors)
		{
			// Each colors[0] entry draws one border ring, each one pixel further in. The fill is
			// then drawn inset by one pixel, using colors[1][0] to colors[1][1].
			for (int i = 0; i < colors[0].Length; i++) {
				g.SetColor(colors[0][i][0], colors[0][i][1], colors[0][i][2]);
				g.DrawRect2(x + i, y + i, w - i * 2, h - i * 2);
			}
			FillRect(g, x + 1, y + 1, w - 2, h - 2, colors[1][0], colors[1][1], 3);
		}
        public static void DrawInfoBar(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int colorType)
        {
            // Start color, end color and border are all chosen by colorType.
            DrawGradationBox(g, x, y, w, h, colorType, DEF_GRADATION_START_COLORS[colorType], DEF_GRADATION_END_COLORS[colorType]);
        }
		public bool CheckForm(int formId, int arg)
		{
			form.FormManager fm = form.FormManager.GetInstance();
			// Returns true as soon as any open form has the given id. For id 6 the form is cast to
			// a SubForm, and arg must equal its type_ unless arg is -1, which matches any.
			for (int i = 0; i < fm.GetFormsNum(); i++) {
				bririlin.unity.form.FormBase current = fm.GetForm(i);
				if (current.GetId() != formId) continue;
				if (formId == 6) {
					form.SubForm sform = (form.SubForm)current;
					if (arg != -1) {
						if (sform.type_ != arg) continue;
					}
				}
				return true;
			}
			return false;
		}
		public void UseSebImages(bririlin.unity.ui.Seb seb)
		{
			bririlin.unity.ui.ResourceManager rm = seb.GetManager();
			// Calls Use on the resource image that each sprite entry names in element 1, across
			// every frame. Indexes outside the image array are skipped.
			for (int i = 0, n = seb.GetMaxFrame();i < n;++i) {
				int [][] sprites = seb.GetSprites(i);
				for (int j = 0; j < sprites.Length; j++) {
					int	index = sprites[j][1];
					if (0 <= index && index < rm.img.Length) {
						rm.img[index].Use();
					}
				}
			}
		}
		public void UnuseSebImages(bririlin.unity.ui.Seb seb)
		{
			bririlin.unity.ui.ResourceManager rm = seb.GetManager();
			// Mirrors UseSebImages, calling Unuse on the same set of images.
			for (int i = 0, n = seb.GetMaxFrame();i < n;++i) {
				int [][] sprites = seb.GetSprites(i);
				for (int j = 0; j < sprites.Length; j++) {
					int	index = sprites[j][1];
					if (0 <= index && index < rm.img.Length) {
						rm.img[index].Unuse();
					}
				}
			}
		}
		public void ReadyResource(bool adventure)
		{
			// Leaving adventure mode releases the field, battle, bullet, effect, map-chip and
			// result images, plus the creature images. It then loads the game, hangar, pub,
			// resident and runway sets. Disposing first and calling Util.Gc before loading keeps
			// both groups from being resident at once.
			if (adventure == false) {
				if(this.resField_ != null) resField_.DisposeJarImages();
				if(this.resBattle_ != null) resBattle_.DisposeJarImages();
				if(this.resBullet_ != null) resBullet_.DisposeJarImages();
				if(this.resEffect_ != null) resEffect_.DisposeJarImages();
				if(this.resMapChip_ != null) resMapChip_.DisposeJarImages();
				if(this.resResult_ != null) resResult_.DisposeJarImages();
                if (creatureImages_ != null)
                {
                    for (int i = 0; i < creatureImages_.Length; ++i)
                    {
                        if (creatureImages_[i] != null)
                            creatureImages_[i].Dispose();
                        creatureImages_[i] = null;
                    }
                }
				Util.Gc();
				if(this.resGame_ != null) resGame_.LoadJarImages();
				if(this.resHangar_ != null) resHangar_.LoadJarImages();
				if(this.resPub_ != null) resPub_.LoadJarImages();
				if(this.resResident_ != null) resResident_.LoadJarImages();
				if(this.resRunway_ != null) resRunway_.LoadJarImages();
			}
			else {
				// Entering adventure mode also releases the billing, deco and lottery sets, which
				// the other branch does not reload.
				if(this.resBilling_ != null) resBilling_.DisposeJarImages();
				if(this.resDeco_ != null) resDeco_.DisposeJarImages();
				if(this.resGame_ != null) resGame_.DisposeJarImages();
				if(this.resHangar_ != null) resHangar_.DisposeJarImages();
				if(this.resLottery_ != null) resLottery_.DisposeJarImages();
				if(this.resPub_ != null) resPub_.DisposeJarImages();
				if(this.resResident_ != null) resResident_.DisposeJarImages();
				if(this.resRunway_ != null) resRunway_.DisposeJarImages();
				Util.Gc();
				if(this.resField_ != null) resField_.LoadJarImages();
				if(this.resBattle_ != null) resBattle_.LoadJarImages();
				if(this.resBullet_ != null) resBullet_.LoadJarImages();
				if(this.resEffect_ != null) resEffect_.LoadJarImages();
				if(this.resMapChip_ != null) resMapChip_.LoadJarImages();
				if(this.resResult_ != null) resResult_.LoadJarImages();
			}
		}
        public static string RegistString(string s)
        {
            // The table is static and searched linearly. An equal string already stored is
            // returned in place of s, so equal strings end up sharing one instance.
            int save = registStringTable_.IndexOf(s);
            if (save != -1)
            {
                return (string)registStringTable_.ElementAt(save);
            }
            else
            {
                registStringTable_.AddElement(s);
                return s;
            }
        }
        public void LoadShapeData(int[] airplaneIndicies, int[] creatureIndicies)
		{
            // Nothing is opened when both index lists are null or empty.
            if ((airplaneIndicies == null || airplaneIndicies.Length == 0) &&
                (creatureIndicies == null || creatureIndicies.Length == 0))
            {
                return;
            }

            bririlin.unity.util.JarInflater ji = null;
            try
            {
                // Shape files are read from record 1, 5 as an archive. Any exception is logged,
                // and the archive is closed in finally.
                ji = new bririlin.unity.util.JarInflater(bririlin.unity.io.RecordStore.ReadRecord(1, 5));
                for (int z = 0; z < 2; z++)
                {
                    int[] indicies = z == 0 ? airplaneIndicies : creatureIndicies;
                    if (indicies == null || indicies.Length == 0)
                    {
                        continue;
                    }
                    if (z == 0)
                    {
                        for (int i = 0; i < indicies.Length; i++)
                        {
                            int idx = indicies[i];
                            // Skips indexes with no file entry or an already loaded shape. The
                            // break then stops after the first load, so each list loads at most
                            // one shape per call.
                            if (airplaneShapeFiles_[idx] == null || airplaneShape_[idx] != null)
                                continue;
                            // An empty file name falls back to the default name built from the
                            // index.
                            string filename = java.lang.StringEx.Length(airplaneShapeFiles_[idx]) == 0 ? GetDefaultAirplaneShapeFile(idx) : airplaneShapeFiles_[idx];
                            game.ShapeData sd = new game.ShapeData();
                            sd.Load(ji.GetData(filename + ".bin"));
                            sd.UpdateSeb(resAirplane_.seb[idx]);
                            airplaneShape_[idx] = sd;
                            break;
                        }
                    }
                    else
                    {
                        for (int i = 0; i < indicies.Length; i++)
                        {
                            int idx = indicies[i];
                            if (creatureShapeFiles_[idx] == null || creatureShape_[idx] != null)
                                continue;
                            string filename = java.lang.StringEx.Length(creatureShapeFiles_[idx]) == 0 ? GetDefaultCreatureShapeFile(idx) : creatureShapeFiles_[idx];
                            game.ShapeData sd = new game.ShapeData();
                            sd.Load(ji.GetData(filename + ".bin"));
                            sd.UpdateSeb(resCreature_.seb[idx]);
                            creatureShape_[idx] = sd;
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                bririlin.unity.util.Log.Info(ex);
            }
            finally
            {
                if (ji != null) ji.Close();
                ji = null;
            }
		}
		/// <summary>
		/// Ids are grouped in blocks of 20, each with its own letter and a 1-based two-place
		/// number. For example, id 125 gives letter f with number 6, and ids 180 and up all use x.
		/// </summary>
		public string GetDefaultAirplaneShapeFile(int id)
		{
			if (id < 100)
				return null;
			if (id < 120)
				return "j" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 100 + 1), 2, '0');
			if (id < 140)
				return "f" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 120 + 1), 2, '0');
			if (id < 160)
				return "a" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 140 + 1), 2, '0');
			if (id < 180)
				return "b" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 160 + 1), 2, '0');
			else
				return "x" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 180 + 1), 2, '0');
		}
		public string GetDefaultCreatureShapeFile(int id)
		{
			// Ids below 100 have no default. Otherwise the number is 0-based, so id 107 gives 7
			// after en_.
			if (id < 100)
				return null;
			return "en_" + bririlin.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(id - 100), 2, '0');
		}
    }
}
