/*
 * Stacks pooled notification messages above a marcher and lays them out again each frame. Init
 * must run first, because Add passes the stored marcher's Ownership to each new message. Update
 * drops finished messages and restacks the rest, and RemovePending only asks pending messages to
 * leave.
 */
using PathologicalGames;
using System.Collections.Generic;
using UnityEngine;

namespace IroncladWar
{
    public class IroncladWar_CardNotificationWidget : MonoBehaviour
    {
        private IroncladWar_Marcher marcher;
        private readonly List<IroncladWar_Notification> notifications = new List<IroncladWar_Notification>( );

        public void Init( IroncladWar_Marcher marcher, float marcherHeight )
        {
            this.marcher = marcher;
            // Local y is set to 5 first, then the marcher height is added in world space, so the
            // final offset is 5 local units plus marcherHeight world units.
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, 5f, 0);
            Vector3 tempPos = this.transform.position;
            tempPos.y += marcherHeight;
            this.transform.position = tempPos;
        }

        public void Add( string strMsg, NotificationAnimationType type )
        {
            Transform effectPrefab = IW_Creator.Instance ().GlobalConfig.GetResourceSetValue<Transform> (
                IroncladWar_GlobalConfig.ResourcePath.UI, IroncladWar_GlobalConfig.ResourceKey.UI_MarcherNotification
            );
            Transform obj = Impeller.Utility.Spawn ( IW_GameConstants._marcherPoolName, effectPrefab, this.transform );
            IroncladWar_Notification notification = obj.GetComponent< IroncladWar_Notification >( );
            notification.Init( strMsg, type, marcher.Ownership );

            notifications.Add( notification );
        }

        private void Update( )
        {
            int totalCount = notifications.Count;
            // Walks backward so Remove does not shift entries not yet visited. The newest message
            // (last index) sits at y 0 and older ones rise above it: with 3 messages, index 0 goes
            // to 2 * msgHeight. totalCount is read before any removal, so gaps close on the next
            // frame.
            for ( int i = totalCount - 1; i >= 0; i-- )
            {
                IroncladWar_Notification notification = notifications[ i ];
                if ( notification.IsDone )
                {
                    notifications.Remove( notification );
                }
                else
                {
                    notification.transform.localPosition = new Vector3( 0f, ( totalCount - 1 - i ) * notification.msgHeight, 0 );
                }
            }
        }

        public void RemovePending( )
        {
            foreach ( IroncladWar_Notification notification in notifications )
            {
                if ( notification.Type == NotificationAnimationType.Pending )
                {
                    // Leave only starts the exit; the entry stays in the list until Update sees
                    // IsDone.
                    notification.Leave( );
                }
            }
        }

        public void Despawn( )
        {
            foreach ( IroncladWar_Notification notification in notifications )
            {
                notification.Despawn( );
            }
        }
    }
}
