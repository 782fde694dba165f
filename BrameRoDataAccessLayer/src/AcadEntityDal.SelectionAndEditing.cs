/*
 * Reads, tests, creates and erases objects in the active AutoCAD drawing, addressing each by an ID
 * whose SessionId is cast to an ObjectId. Most methods lock the document first. They then either
 * run their own transaction or borrow a connection's current transaction through
 * StartNewConnection. In the borrowed case they end that connection in finally only when this call
 * started it. Methods with their own transaction commit it themselves, while those working on a
 * connection leave its transaction uncommitted here. Failures are either reported through
 * OnErrorOccured with a default result, or rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using acDb = Autodesk.AutoCAD.DatabaseServices;
using acGeo = Autodesk.AutoCAD.Geometry;
using BridaNex;


namespace BrameRo.DataAccessLayer
{
	internal partial class AcadEntityDal : AcadBaseDal, DrasaVan.DataAccessLayer.IEntityDal
	{
		#region selection

		/// <summary>
		/// Returns one Face per Solid3d in the named group, carrying the solid's displayed color
		/// and wrapped id. The group lookup runs before the try, so a failure there reaches the
		/// caller instead of OnErrorOccured. A failure on one id is reported and the loop moves on,
		/// so the array can be shorter than the number of solids. A failure outside the loop
		/// returns null instead of an array.
		/// </summary>
		public DrasaVan.DataAccessLayer.Framework.Face[] SelectSolidsBy(string groupName)
		{
			Solid3d _sol = null;
			acDb.ObjectId[] ids = this.SelectGroupByName(groupName).GetAllEntityIds();
			List<DrasaVan.DataAccessLayer.Framework.Face> solids = new List<DrasaVan.DataAccessLayer.Framework.Face>();
			try
			{
				using (acCurDoc.LockDocument())
				{
					// Used only for reading and never committed; disposing it aborts the
					// transaction, which changes nothing.
					using (Transaction _trans = acCurDoc.Database.TransactionManager.StartTransaction())
					{
						foreach (ObjectId _id in ids)
						{
							try
							{
								// `as` yields null for any group member that is not a solid, and
								// the continue skips it.
								_sol = _trans.GetObject(_id, OpenMode.ForRead) as acDb.Solid3d;
								if (_sol == null) continue;

								DrasaVan.DataAccessLayer.Framework.Face face = new DrasaVan.DataAccessLayer.Framework.Face(null);

								// A ByLayer solid's own color value is not what it displays, so
								// the layer record's color is taken instead. If the layer cannot
								// be opened, Color keeps whatever the Face constructor gave it.
								if (_sol.Color.ColorMethod == ColorMethod.ByLayer)
								{
									acDb.LayerTableRecord ltr = _trans.GetObject(_sol.LayerId, OpenMode.ForRead) as acDb.LayerTableRecord;
									if (ltr != null)
										face.Color = ltr.Color.ColorValue;
								}
								else
									face.Color = _sol.Color.ColorValue;

								face.Id = Wrapper.WrapId(_sol.ObjectId);

								solids.Add(face);
							}
							catch (Exception exc)
							{
								// ErrorArgs is a shared member, so its fields are overwritten
								// before each OnErrorOccured call.
								ErrorArgs.Details = exc.StackTrace;
								ErrorArgs.ErrorMessage = string.Format("{{Method: SELLARIOFramework.Face[] SelectSolidsBy({0}); Error message:{1}",
									groupName, exc.Message);
								ErrorArgs.Source = exc.Source;
								this.OnErrorOccured(this, ErrorArgs);
							}
						}
					}
				}
				return solids.ToArray();
			}
			catch (Exception exc)
			{
				ErrorArgs.Details = exc.StackTrace;
				ErrorArgs.ErrorMessage = string.Format("{{Method: SELLARIOFramework.Face[] SelectSolidsBy({0}); Error message:{1}",
					groupName, exc.Message);
				ErrorArgs.Source = exc.Source;
				this.OnErrorOccured(this, ErrorArgs);
				return null;
			}
		}

		#endregion selection

		#region monitoring

		/// <summary>
		/// Compares only the runtime class name, without namespace and ignoring case. For example
		/// "polyline" matches a Polyline but not a Polyline2d or a subclass. Any failure is
		/// reported and yields false.
		/// </summary>
		public bool IsCertainType(DrasaVan.DataAccessLayer.Framework.ID id, string type)
		{
			using (acCurDoc.LockDocument())
			{
				using (Transaction trans = acCurDoc.Database.TransactionManager.StartTransaction())
				{
					try
					{
						DBObject entity = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForRead);
						if (entity != null)
							return entity.GetType().Name.ToUpper() == type.ToUpper();
						else
							return false;
					}
					catch (Exception exc)
					{
						this.OnErrorOccured(exc);
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Opens a read-only transaction without locking the document and delegates to the overload
		/// taking a Polyline. The transaction stays open while that overload runs, so the polyline
		/// object remains usable. A non-polyline id throws to the caller.
		/// </summary>
		public bool IsSelfIntersect(DrasaVan.DataAccessLayer.Framework.ID polyId, DrasaVan.DataAccessLayer.Framework.Point3D shift)
		{
			using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
			{
				Polyline _pline = trans.GetObject((ObjectId)polyId.SessionId, OpenMode.ForRead) as Polyline;
				if (_pline == null)
					throw new Exception("IsSelfIntersect method: Invalid polyline object.");
				return this.IsSelfIntersect(_pline, shift);
			}
		}

		public bool IsRegistered(DrasaVan.DataAccessLayer.Framework.ID id, DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			bool isNewConnection = false; bool bol = false;
			try
			{
				using (acCurDoc.LockDocument())
				{
					// StartNewConnection may replace conn; its result records whether this call
					// owns the connection, so finally ends only a connection started here.
					isNewConnection = this.StartNewConnection(ref conn);
					DBObject dbObj = ((Transaction)conn.CurrentTransaction).GetObject((ObjectId)id.SessionId, OpenMode.ForRead);
					if (dbObj != null)
					{
						// This only checks whether any "BRIROLIA" xdata exists; its content is
						// ignored.
						using (ResultBuffer rb = dbObj.GetXDataForApplication("BRIROLIA"))
						{
							if (rb != null) bol = true;
						}
					}
				}
				return bol;
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (isNewConnection) this.EndNewConnection(conn);
			}
		}

		/// <summary>
		/// True only when the object's BRIROLIA xdata has a second value equal to name, ignoring
		/// case. For example xdata ("BRIROLIA", "Pipe") with name "PIPE" gives true. Xdata holding
		/// only the application entry gives false because the length must exceed 1. A null name
		/// throws and is rethrown.
		/// </summary>
		public bool IsRegistered(DrasaVan.DataAccessLayer.Framework.ID id, string name, DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			bool bnewConnection = false; bool bol = false;
			try
			{
				using (acCurDoc.LockDocument())
				{
					bnewConnection = this.StartNewConnection(ref conn);

					DBObject dbObj = ((Transaction)conn.CurrentTransaction).GetObject((ObjectId)id.SessionId, OpenMode.ForRead);

					if (dbObj != null)
					{
						using (ResultBuffer rb = dbObj.GetXDataForApplication("BRIROLIA"))
						{
							if (rb != null)
							{
								TypedValue[] arr = rb.AsArray();
								if (arr != null && arr.GetLength(0) > 1 && name.Equals(arr[1].Value.ToString(), StringComparison.OrdinalIgnoreCase)) bol = true;
							}
						}
					}
				}
				return bol;
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (bnewConnection) this.EndNewConnection(conn);
			}
		}

		/// <summary>
		/// Joins every xdata value for appName, each preceded by a comma, so a non-empty result
		/// always starts with ",". For example entries "APP" and 42 give ",APP,42". A null value
		/// adds a bare comma, and no xdata gives an empty string. An id that is not an Entity
		/// leaves _ent null, so the call throws and the exception is rethrown.
		/// </summary>
		public string GetXdataByAppName(DrasaVan.DataAccessLayer.Framework.ID id, string appName, DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			bool newConnection = false; string xdata = string.Empty;
			try
			{
				using (acCurDoc.LockDocument())
				{
					newConnection = this.StartNewConnection(ref conn);

					Autodesk.AutoCAD.DatabaseServices.Entity _ent =
						((Transaction)conn.CurrentTransaction).GetObject((ObjectId)id.SessionId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

					using (ResultBuffer rb = _ent.GetXDataForApplication(appName))
					{
						if (rb != null)
						{
							var enumer = rb.GetEnumerator();
							while (enumer.MoveNext())
							{
								var result = enumer.Current;
								xdata = xdata + "," + result.Value?.ToString();
							}
						}
					}
				}
				return xdata;
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (newConnection) this.EndNewConnection(conn);
			}
		}

		#endregion monitoring

		/// <summary>
		/// Adds a new, non-resident entity to model or paper space in its own committed transaction
		/// and returns its wrapped id. A non-Entity argument returns null at once. A null space
		/// throws before the try, so that failure reaches the caller. Other failures are reported
		/// and give null.
		/// </summary>
		public DrasaVan.DataAccessLayer.Framework.ID InsertEntity(object entity, string space)
		{
			DrasaVan.DataAccessLayer.Framework.ID retId = null;
			acDb.Entity _entity = entity as Entity;
			if (_entity == null) return null;
			// Any space string containing "PAPER_SPACE" in any case (BlockTableRecord.PaperSpace is
			// "*Paper_Space") maps to paper space. Every other value, including an unknown one, maps
			// to model space.
			space = space.ToUpper().Contains("PAPER_SPACE") ? BlockTableRecord.PaperSpace : BlockTableRecord.ModelSpace;
			try
			{
				using (acCurDoc.LockDocument())
				{
					using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
					{
						BlockTable oBlt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
						BlockTableRecord oBlr = (BlockTableRecord)trans.GetObject(oBlt[space], OpenMode.ForWrite);

						if (oBlr != null)
						{
							// Disposes the managed wrapper after commit, so the caller must not
							// use the passed object afterwards.
							using (_entity)
							{
								retId = Wrapper.WrapId(oBlr.AppendEntity(_entity));
								trans.AddNewlyCreatedDBObject(_entity, true);
								trans.Commit();
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				this.OnErrorOccured(exc);
			}
			return retId;
		}

		public void DeleteEntity(DrasaVan.DataAccessLayer.Framework.ID id, DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			bool isNewConnection = false;
			try
			{
				using (acCurDoc.LockDocument())
				{
					isNewConnection = this.StartNewConnection(ref conn);

					Entity _ent =
						((Transaction)conn.CurrentTransaction).GetObject((ObjectId)id.SessionId, OpenMode.ForWrite, false, true) as Entity;

					if (_ent == null) return;
					_ent.Erase();
					_ent.Dispose();
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (isNewConnection) this.EndNewConnection(conn);
			}
		}

		/// <summary>
		/// Entities are erased directly. A block definition has its references erased first and
		/// then itself. Any other object type is ignored. A null array returns at once, but one
		/// failing id stops the loop, and the exception is rethrown with earlier erasures still
		/// pending in the connection's transaction.
		/// </summary>
		public void DeleteEntity(DrasaVan.DataAccessLayer.Framework.ID[] ids, DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			if (ids == null) return;
			bool isNewConnection = false;
			try
			{
				using (acCurDoc.LockDocument())
				{
					isNewConnection = this.StartNewConnection(ref conn);
					var _trans = (Transaction)conn.CurrentTransaction;
					foreach (DrasaVan.DataAccessLayer.Framework.ID id in ids)
					{
						var _object = _trans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite, false, true);
						if (_object is Entity)
						{
							_object.Erase();
							_object.Dispose();
						}
						else if (_object is BlockTableRecord)
						{
							var blockTR = _object as BlockTableRecord;
							//Erasing reference
							var refIds = blockTR.GetBlockReferenceIds(true, true);
							if (refIds != null && refIds.Count > 0)
							{
								foreach (ObjectId refId in refIds)
								{
									var blockRef = (BlockReference)_trans.GetObject(refId, OpenMode.ForWrite);
									blockRef.Erase();
								}
							}

							//Erasing block
							blockTR.Erase();

						}
					}
				}
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (isNewConnection) this.EndNewConnection(conn);
			}
		}

		/// <summary>
		/// Builds one non-associative predefined-pattern hatch in model space, with one loop per
		/// boundary id. An empty ids array fails at ids[0], and the exception is rethrown.
		/// </summary>
		public DrasaVan.DataAccessLayer.Framework.ID HatchEntity(DrasaVan.DataAccessLayer.Framework.ID[] ids, string layer, string pattern, int color, double scale, double angle, double z,
			DrasaVan.DataAccessLayer.IConnectionDal conn)
		{
			bool isNewConnection = false;
			DrasaVan.DataAccessLayer.Framework.ID _id = null;
			ObjectIdCollection ocidBoundary = new ObjectIdCollection();
			try
			{
				using (acCurDoc.LockDocument())
				{
					isNewConnection = this.StartNewConnection(ref conn);
					var _trans = (Transaction)conn.CurrentTransaction;
					BlockTable oBlt = (BlockTable)_trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
					BlockTableRecord btr = (BlockTableRecord)_trans.GetObject(oBlt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
					using (Hatch objHatch = new Hatch())
					{
						// The hatch is appended and registered with the transaction before its
						// pattern and loops are set.
						_id = Wrapper.WrapId(btr.AppendEntity(objHatch));
						_trans.AddNewlyCreatedDBObject(objHatch, true);
						Autodesk.AutoCAD.DatabaseServices.Polyline boundary = _trans.GetObject((ObjectId)ids[0].SessionId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Polyline;
						if (boundary != null)
						{
							// z == -1 means "use the boundary's elevation". For example z = -1
							// with boundary elevation 3.5 gives 3.5, while z = 0 gives 0. When the
							// first id is not a polyline, elevation, layer and normal stay at the
							// hatch defaults.
							objHatch.Elevation = z == -1 ? boundary.Elevation : z;
							objHatch.Layer = string.IsNullOrWhiteSpace(layer) ? boundary.Layer : layer;
						}
						objHatch.ColorIndex = color;
						objHatch.PatternScale = scale;
						objHatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
						objHatch.PatternDouble = true;
						objHatch.PatternAngle = angle;
						objHatch.Associative = false;
						if (boundary != null) objHatch.Normal = boundary.Normal;
						foreach (DrasaVan.DataAccessLayer.Framework.ID id in ids)
						{
							if (id.SessionId != null)
							{
								// Clearing each time gives every id its own loop. A boundary that
								// AppendLoop rejects is silently skipped, and the remaining loops
								// still form the hatch.
								ocidBoundary.Clear();
								ocidBoundary.Add((ObjectId)id.SessionId);
								try
								{
									objHatch.AppendLoop(HatchLoopTypes.Default, ocidBoundary);
								}
								catch { }
							}
						}
						// Computes the fill only after all loops are in place.
						objHatch.EvaluateHatch(true);
					}
				}
				return _id;
			}
			catch (Exception exc)
			{
				throw exc;
			}
			finally
			{
				if (isNewConnection) this.EndNewConnection(conn);
			}
		}

		/// <summary>
		/// Sets the Visible flag in a committed transaction. A non-entity id is ignored, but the
		/// transaction still commits. Failures are reported.
		/// </summary>
		public void ChangeEntityVisibilty(DrasaVan.DataAccessLayer.Framework.ID id, bool visible)
		{
			using (acCurDoc.LockDocument())
			{
				try
				{
					using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
					{
						acDb.Entity entity = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite) as acDb.Entity;
						if (entity != null) entity.Visible = visible;
						trans.Commit();
					}
				}
				catch (Exception exc)
				{
					this.OnErrorOccured(exc);
				}
			}
		}

		/// <summary>
		/// Changes every entity in one transaction. A failure on any id skips the commit, so none
		/// of the changes persist.
		/// </summary>
		public void ChangeEntityVisibilty(DrasaVan.DataAccessLayer.Framework.ID[] ids, bool visible)
		{
			using (acCurDoc.LockDocument())
			{
				try
				{
					using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
					{
						foreach (DrasaVan.DataAccessLayer.Framework.ID id in ids)
						{
							acDb.Entity entity = trans.GetObject((ObjectId)id.SessionId, OpenMode.ForWrite) as acDb.Entity;
							if (entity != null) entity.Visible = visible;
						}
						trans.Commit();
					}
				}
				catch (Exception exc)
				{
					this.OnErrorOccured(exc);
				}
			}
		}

		private Point3d Convert(DrasaVan.DataAccessLayer.Framework.Point3D pnt)
		{
			return new Point3d(pnt.X, pnt.Y, pnt.Z);
		}

		/// <summary>
		/// Builds a matrix that maps the fromUCS frame onto the toUCS frame and returns transformed
		/// copies in a new list. For example, with world axes in both frames and origins (0,0,0)
		/// and (10,0,0), the point (1,2,3) becomes (11,2,3). No database access occurs, so no lock
		/// or transaction is needed.
		/// </summary>
		public List<DrasaVan.DataAccessLayer.Framework.Point3D> Move(List<DrasaVan.DataAccessLayer.Framework.Point3D> pnts,
			DrasaVan.DataAccessLayer.Framework.CoordinateSystem fromUCS, DrasaVan.DataAccessLayer.Framework.CoordinateSystem toUCS)
		{
			Autodesk.AutoCAD.Geometry.Point3d fromOrg = this.Convert(fromUCS.Origin);
			Autodesk.AutoCAD.Geometry.Vector3d fromXAx = new Vector3d(fromUCS.XAxis.X, fromUCS.XAxis.Y, fromUCS.XAxis.Z);
			Autodesk.AutoCAD.Geometry.Vector3d fromYAx = new Vector3d(fromUCS.YAxis.X, fromUCS.YAxis.Y, fromUCS.YAxis.Z);
			Autodesk.AutoCAD.Geometry.Vector3d fromZAx = new Vector3d(fromUCS.ZAxis.X, fromUCS.ZAxis.Y, fromUCS.ZAxis.Z);
			Autodesk.AutoCAD.Geometry.Point3d toOrg = this.Convert(toUCS.Origin);
			Autodesk.AutoCAD.Geometry.Vector3d toXAx = new Vector3d(toUCS.XAxis.X, toUCS.XAxis.Y, toUCS.XAxis.Z);
			Autodesk.AutoCAD.Geometry.Vector3d toYAx = new Vector3d(toUCS.YAxis.X, toUCS.YAxis.Y, toUCS.YAxis.Z);
			Autodesk.AutoCAD.Geometry.Vector3d toZAx = new Vector3d(toUCS.ZAxis.X, toUCS.ZAxis.Y, toUCS.ZAxis.Z);

			Autodesk.AutoCAD.Geometry.Matrix3d mat = Matrix3d.AlignCoordinateSystem
				(fromOrg, fromXAx, fromYAx, fromZAx,
					toOrg, toXAx, toYAx, toZAx);

			List<DrasaVan.DataAccessLayer.Framework.Point3D> retPnts = new List<DrasaVan.DataAccessLayer.Framework.Point3D>();

			foreach (DrasaVan.DataAccessLayer.Framework.Point3D pnt in pnts)
			{
				Autodesk.AutoCAD.Geometry.Point3d original = new Autodesk.AutoCAD.Geometry.Point3d(pnt.X, pnt.Y, pnt.Z);
				retPnts.Add(Wrapper.WrapPoint3D(original.TransformBy(mat)));
			}
			return retPnts;
		}

		/// <summary>
		/// Finds or creates the block definition, then places a reference at Location on LayerName
		/// in model space with the requested attribute values. An existing definition is reused.
		/// Otherwise, with a path, blockPath/Name.dwg is imported, and without a path an empty
		/// definition is created.
		/// </summary>
		public void InsertBlock(DrasaVan.DataAccessLayer.Framework.Block block, string blockPath)
		{
			using (acCurDoc.LockDocument())
			{
				using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
				{
					BlockTable bt;
					bt = (BlockTable)trans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);
					//check block
					BlockTableRecord btr = null;
					if (!bt.Has(block.Name))
					{
						try
						{
							if (!string.IsNullOrWhiteSpace(blockPath))
							{
								string fullPath = System.IO.Path.Combine(blockPath, block.Name + ".dwg");
								// A side database with no default objects and no document, which
								// is read and then inserted as the block definition.
								using (Database db = new Database(false, true))
								{
									db.ReadDwgFile(fullPath, FileOpenMode.OpenForReadAndAllShare, true, "");
									acCurDb.Insert(block.Name, db, true);
									btr = bt[block.Name].GetObject(OpenMode.ForRead) as BlockTableRecord;
								}
							}
							else
							{
								btr = new BlockTableRecord();
								btr.Name = block.Name;
								bt.UpgradeOpen();
								bt.Add(btr);
								trans.AddNewlyCreatedDBObject(btr, true);
							}
						}
						catch (Exception exc)
						{
							// The "not found" message is logged for any failure in creating the
							// definition, not only a missing file. The exception is rethrown,
							// leaving the transaction uncommitted.
							Helper.Logger.Log($"\nBlock {block.Name}.dwg not found in folder {blockPath}.");
							throw exc;
						}
					}
					else
					{
						btr = bt[block.Name].GetObject(OpenMode.ForRead) as BlockTableRecord;
					}

					if (btr == null)
					{
						throw new ArgumentNullException("cannot create block: " + block.Name);
					}

					using (BlockReference br = new BlockReference(new Point3d(block.Location.X, block.Location.Y, block.Location.Z), btr.ObjectId))
					{
						br.Layer = block.LayerName;
						br.BlockUnit = UnitsValue.Meters;
						(trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord).AppendEntity(br);
						trans.AddNewlyCreatedDBObject(br, true);
						//check attribute
						if (block.AttributeCollection.HasElement())
						{
							// Only non-constant attribute definitions whose tag is a key in
							// AttributeCollection get a reference. For example, the collection
							// {"NAME":"A1"} with definition tags NAME and DATE adds only NAME,
							// with text "A1". Constant attributes display from the definition
							// itself.
							foreach (ObjectId ent in btr)
							{
								AttributeDefinition attElem = ent.GetObject(OpenMode.ForRead) as AttributeDefinition;
								if (attElem != null)
								{
									if (attElem.Constant) continue;
									if (!block.AttributeCollection.ContainsKey(attElem.Tag)) continue;
									using (AttributeReference attRef = new AttributeReference())
									{
										try
										{
											// Copies the definition's properties transformed by
											// the block transform; Position is then set
											// explicitly. A failing attribute is logged at Info
											// and skipped, and the reference is kept without it.
											attRef.SetAttributeFromBlock(attElem, br.BlockTransform);
											attRef.Position = attElem.Position.TransformBy(br.BlockTransform);
											attRef.TextString = block.AttributeCollection[attElem.Tag];
											br.AttributeCollection.AppendAttribute(attRef);
											trans.AddNewlyCreatedDBObject(attRef, true);
										}
										catch (Exception exc)
										{
											Helper.Logger.Log(exc, string.Format("Unable to set attribute {0} on block {1}", attElem.TextString, block.Name), LogCategory.Info);
										}
									}
								}
							}
						}
					}
					// Queued before commit so the new reference shows once the transaction ends.
					acCurDoc.TransactionManager.QueueForGraphicsFlush();
					// Commit the changes and dispose of the transaction
					trans.Commit();
				}
			}
		}
	}
}
