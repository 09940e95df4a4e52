/*
 * Maps Shape objects to rows of the locations table. Load turns the Type byte into an EShape to
 * choose the Shape subclass and parses LLBounds, a comma-separated "Lat1,Lon1,Lat2,Lon2" string.
 * Save does the reverse, taking the EShape from the runtime type and writing the same bounds
 * format. For a shape without a key it issues "INSERT locations SET ...", the form the SQL Server
 * and SQLite MungeSQL methods rewrite; otherwise it issues an UPDATE with the key's WHERE clause.
 */
using System.Collections.Generic;
using System.Data;

namespace HQ
{
    public class Location
    {
        /// <summary>
        /// Stored as a byte in the Type column, so the declared order sets the stored values,
        /// eUnknown 0 through ePolygon 6. Reordering would change what saved rows mean.
        /// </summary>
        private enum EShape
        {
            eUnknown,
            ePoint,
            eLine,
            eRect,
            eCircle,
            eEllipse,
            ePolygon
        }

        public static List<Shape> LoadAll(ConnMgr inConnMgr)
        { 
	        string sql = "SELECT * FROM locations ORDER BY Name";
            Query q = new Query(inConnMgr, sql, "location", false);
	        DataTable dt = q.Run();
	        q.Close();
	        
            // A row whose type maps to no shape adds a null, so the list can contain null entries.
            List<Shape> list = new(dt.Rows.Count);
	        foreach (DataRow r in dt.Rows)
	        {
		        list.Add(Load(r));
	        }
	        return list;
        }
        
        public static Shape Load(ConnMgr inConnMgr, PrimaryKey inKey)
        {
	        string qry = "SELECT * FROM locations WHERE " + PrimaryKey.WhereClause; 
            Query q = new Query(inConnMgr, qry, "location", false);
	        inKey.AddWhereParms(q);
	        DataTable dt = q.Run();
	        q.Close();
	        
	        // Null when no row matches the key; otherwise only the first row is used.
	        if (dt.Rows.Count == 0)
	        {
		        return null;
	        }
	        
	        return Load(dt.Rows[0]);
        }
        
        private static Shape Load(DataRow row)
        {
	        // The column must come back as a byte; any other boxed type fails this cast.
	        Location.EShape est = (Location.EShape)(byte)row["Type"];
            string[] bounds = (row["LLBounds"] as string).Split(',');
            // LLBounds needs at least four comma-separated numbers, parsed with the current
            // culture.
            LLBoundingBox llBoundingBox = new LLBoundingBox(double.Parse(bounds[0]), double.Parse(bounds[1]), double.Parse(bounds[2]), double.Parse(bounds[3]));
	        
	        // points are not currently supported
            string pstr = row["Points"] as string;
            LLPoint[] points = null;
            
	        if (pstr != null)
	        {
		        string[] slist = pstr.Split(',');
		        points = new LLPoint[slist.Length / 2];
                int idx = 0;
                for (int listidx = 0; idx < points.Length; listidx += 2)
                {
                    points[idx] = new LLPoint(double.Parse(slist[listidx]), double.Parse(slist[listidx + 1]));
                    
                    idx++;
                }
	        }
	
	        Shape shape = null;
	        switch (est)
	        {
                case EShape.ePoint:
                    // A point takes the Lat1/Lon1 corner, the smaller latitude and the smaller
                    // longitude.
                    shape = new Shape_Point(llBoundingBox.Lat1, llBoundingBox.Lon1);
                    break;
                case EShape.eLine:
                    // Line, circle and polygon are built without the stored bounds, so they keep
                    // the box their own constructors set.
                    shape = new Shape_Line();
                    break;
                case EShape.eRect:
                    shape = new Shape_Rectangle(llBoundingBox);
                    break;
                case EShape.eCircle:
                    shape = new Shape_Circle();
                    break;
                case EShape.eEllipse:
                    shape = new Shape_Ellipse(llBoundingBox);
                    break;
                case EShape.ePolygon:
                    shape = new Shape_Polygon();
                    break;
	        }
	        
	        // eUnknown or an undefined byte leaves shape null.
	        if (shape == null)
	        {
		        return shape;
	        }
	        
	        shape.Key = new PrimaryKey(row, PrimaryKey.EOwner.eUnknown);
	        shape.Name = row["Name"] as string;
	        shape.Comments = row["Comments"] as string;
	        
	        return shape;
        }
        
        public static void Save(ConnMgr inConnMgr, Shape inShape)
        {
	        EShape est = EShape.eUnknown;

	        // Tested in this order, so a class derived from one of these types gets the first
	        // match. Anything else saves as eUnknown (0), which Load turns back into null.
	        if (inShape is Shape_Point)
	        {
		        est = EShape.ePoint;
	        }
	        else if (inShape is Shape_Line)
	        {
		        est = EShape.eLine;
	        }
	        else if (inShape is Shape_Rectangle)
	        {
		        est = EShape.eRect;
	        }
	        else if (inShape is Shape_Circle)
	        {
		        est = EShape.eCircle;
	        }
	        else if (inShape is Shape_Ellipse)
	        {
		        est = EShape.eEllipse;
	        }
	        else if (inShape is Shape_Polygon)
	        {
		        est = EShape.ePolygon;
	        }
	
	        // The order Load expects, Lat1,Lon1,Lat2,Lon2, with the doubles formatted in the
	        // current culture.
	        string bounds = string.Concat(inShape.LLBoundingRect.Lat1, ",", inShape.LLBoundingRect.Lon1, ",", inShape.LLBoundingRect.Lat2, ",", inShape.LLBoundingRect.Lon2);
	        string points = null; // not currently supported
	
	        string sql = inShape.Key == null ? "INSERT " : "UPDATE ";
            sql += "locations SET Name=@Name, Comments=@Comments, Type=@Type, LLBounds=@LLBounds, Points=@Points";
            
	        if (inShape.Key != null)
	        {
		        sql += " WHERE " + PrimaryKey.WhereClause;
	        }
	
	        NonQuery nq = new NonQuery(inConnMgr, sql);
	        if (inShape.Key != null)
	        {
		        inShape.Key.AddWhereParms(nq);
	        }
	
	        nq.AddInputParameter("@Name", inShape.Name);
	        nq.AddInputParameter("@Comments", inShape.Comments);
	        nq.AddInputParameter("@Type", (byte)est);
	        nq.AddInputParameter("@LLBounds", bounds);
	        nq.AddInputParameter("@Points", points);
	        nq.Run();
            nq.Close();
        }
    }
}
